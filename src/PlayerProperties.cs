/// <summary>
/// Shared string keys for player properties, so every reader and writer uses the same names.
/// </summary>
public static class PlayerProperties
{
	public static string PlayerType = "Type";
	public static string ID = "ID";
	public static string Slot = "Slot";
	public static string Team = "Team";
	public static string LevelLoaded = "LevelLoaded";
	public static string Hero = "Hero";
	public static string Skills = "Skills";
}
