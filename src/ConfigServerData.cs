using System;

/// <summary>
/// A game server region: its name in each language (by LanguageType) and its address.
/// </summary>
[Serializable]
public class ConfigServerData
{
	public string[] Name;
	public string Address;
	public int Port;
}
