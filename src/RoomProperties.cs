public static class RoomProperties
{
	/// <summary>
	/// Photon custom-property keys; clients must agree on these strings.
	/// </summary>
	public static string MatchType = "MatchType";
	public static string Players = "Players";
	public static string Host = "Host";
}
