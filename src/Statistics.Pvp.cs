/// <summary>
/// The PVP battle statistics (joined once the battle builds).
/// </summary>
public static partial class Statistics
{
    public static void EndPvpBattle(PvpBattleInfo battleInfo)
    {
        ParseLogger.EndPvpBattle(battleInfo);
        FlurryLogger.EndPvpBattle(battleInfo);
    }
}
