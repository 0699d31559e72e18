/*
 * Builds analytics events and passes each one to FlurryAndroid.logEvent as a name and a dictionary
 * of string parameters. Every public method goes through Log. Log drops the event unless both this
 * class's Enabled and FlurryLoggerPlugin.Enabled are true. Event names come from
 * StatisticsEventType, and numbers are turned into strings before sending.
 */
using System.Collections.Generic;

/// <summary>
/// The analytics events sent to the Flurry plug-in while Enabled.
/// </summary>
public static class FlurryLogger
{
    public static bool Enabled;

    private static void Log(string name, Dictionary<string, string> parameters)
    {
        // Both flags are read on every call, so a change applies to the next event. Events raised
        // while logging is off are dropped, not kept for later.
        if (!Enabled || !FlurryLoggerPlugin.Enabled)
            return;

        FlurryAndroid.logEvent(name, parameters);
    }

    public static void LogSimpleEvent(string name)
    {
        // Events without details carry an empty dictionary rather than null.
        Log(name, new Dictionary<string, string>());
    }

    public static void StartMission()
    {
        LogSimpleEvent(StatisticsEventType.StartMission);
    }

    public static void EndMission(string result, float time)
    {
        // The "0" format rounds the time to whole units, so 83.6 is sent as "84".
        Log(StatisticsEventType.ExitMission, new Dictionary<string, string> { { "result", result }, { "time", time.ToString("0") } });
    }

    public static void StartPvpBattle()
    {
        LogSimpleEvent(StatisticsEventType.PvpBattle);
    }

    public static void EndPvpBattle(PvpBattleInfo battleInfo)
    {
        // WinTeam and GameTime use their default ToString, unlike the rounded time of EndMission.
        Log(StatisticsEventType.EndPvpBattle, new Dictionary<string, string> { { "winTeam", battleInfo.WinTeam.ToString() }, { "time", battleInfo.GameTime.ToString() } });
    }

    public static void LooseMission(int level, float time, int money, int killed, int deaths)
    {
        // Only the level and the death count go into this event.
        Log(StatisticsEventType.LooseMission, new Dictionary<string, string> { { "level", level.ToString() }, { "deaths", deaths.ToString() } });
    }

    public static void WinMission(int level, float time, int money, int stars, int mCoins, int killedMobs, int killedTurrets, int deaths, QuestTaskState[] states)
    {
        // Only the level and the stars go into this event.
        Log(StatisticsEventType.WinMission, new Dictionary<string, string> { { "level", level.ToString() }, { "stars", stars.ToString() } });
    }

    public static void BuyItem(string id, int price)
    {
        Log(StatisticsEventType.BuyItem, new Dictionary<string, string> { { "item", id }, { "price", price.ToString() } });
    }

    public static void BuyMCoins(string id)
    {
        Log(StatisticsEventType.BuyMCoins, new Dictionary<string, string> { { "product", id } });
    }

    public static void UseMCoins(string id, int amount, int skillLevel)
    {
        Log(StatisticsEventType.UseMCoins, new Dictionary<string, string> { { "item", id }, { "amount", amount.ToString() }, { "level", skillLevel.ToString() } });
    }

    public static void UseStars(string id, int amount)
    {
        Log(StatisticsEventType.UseStars, new Dictionary<string, string> { { "item", id }, { "amount", amount.ToString() } });
    }

    public static void HeroKilled(string missionNumber, string heroType, int level, string time)
    {
        // The mission and the time arrive as strings and are sent exactly as given.
        Log(StatisticsEventType.HeroKilled, new Dictionary<string, string> {
            { "mission", missionNumber }, { "hero", heroType }, { "level", level.ToString() }, { "time", time } });
    }

    public static void RespawnBought()
    {
        LogSimpleEvent(StatisticsEventType.RespawnBought);
    }
}
