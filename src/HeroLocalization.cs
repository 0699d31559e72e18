/*
 * Localized hero name, class and description; GetFullName turns Name "Rogue" and Class "Scout"
 * into "Rogue (Scout)".
 */
using System;

[Serializable]
public class HeroLocalization
{
	public HeroType Hero;
	public string Name;
	public string Class;
	public string Description;

	public HeroLocalization()
	{
	}

	public string GetFullName()
	{
		return Name + " (" + Class + ")";
	}
}
