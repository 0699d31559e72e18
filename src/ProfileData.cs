/*
 * The serializable root of the saved profile: name, coins, heroes, owned item IDs with their
 * limit, and the last payment time.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Profile data.
/// </summary>
[System.Serializable]
public class ProfileData
{
	public string Name;
	public int MCoins;
	public HeroDataList Heroes;
	public List<string> Items;
	public int MaxItems;
	public DateTime LastPaymentTime;

	public ProfileData() {}
}
