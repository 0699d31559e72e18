/// <summary>
/// Holds event names as public static strings, grouped into PvP and PvE sections. Statistics passes
/// OptionsPressed, StatisticsPressed and ReplayPressed to FlurryLogger.LogSimpleEvent. The fields
/// are neither const nor readonly, so any code can reassign a name at run time. A reassignment
/// changes what every later report uses.
/// </summary>
public static class StatisticsEventType
{
    // PVP
    public static string BuyMCoins = "BuyMCoins";
    public static string UseMCoins = "UseMCoins";
    public static string PvpBattle = "PvpBattle";
    public static string EndPvpBattle = "EndPvpBattle";
    public static string PvpPlayer = "PvpPlayer";
    public static string EndPvpPlayer = "EndPvpPlayer";
    public static string PvpBuyItem = "PvpBuyItem";
    public static string PvpSellItem = "PvpSellItem";

    // PVE
    public static string StartMission = "StartMission";
    public static string LooseMission = "LooseMission";
    public static string WinMission = "WinMission";
    public static string ExitMission = "ExitMission";

    public static string BuyItem = "BuyItem";
    public static string UseStars = "UseStars";
    public static string SellItem = "SellItem";
    public static string RespawnBought = "RespawnBought";

    public static string OptionsPressed = "OptionsPressed";
    public static string StatisticsPressed = "StatisticsPressed";
    public static string ReplayPressed = "ReplayPressed";
    public static string HeroKilled = "HeroKilled";
}
