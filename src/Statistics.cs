/*
 * Reports gameplay and purchase events to analytics. Mission, PvP, purchase and currency events go
 * to both ParseLogger and FlurryLogger with the same arguments. Hero kills, bought respawns and
 * button presses go only to FlurryLogger. The button presses are sent as simple events named by
 * StatisticsEventType.
 */
using UnityEngine;

public static class Statistics
{
    #region Missions

    public static void StartMission()
    {
        ParseLogger.StartMission();
        FlurryLogger.StartMission();
    }

    /// <summary>
    /// The result string and time are passed through unchanged; callers decide their format.
    /// </summary>
    public static void EndMission(string result, float time)
    {
        ParseLogger.EndMission(result, time);
        FlurryLogger.EndMission(result, time);
    }

    public static void StartPvpBattle()
    {
        ParseLogger.StartPvpBattle();
        FlurryLogger.StartPvpBattle();
    }

    public static void EndPvpBattle(PvpBattleInfo battleInfo)
    {
        ParseLogger.EndPvpBattle(battleInfo);
        FlurryLogger.EndPvpBattle(battleInfo);
    }


    /// <summary>
    /// Takes the same counters as WinMission, apart from stars, mCoins, the split of kills and
    /// quest states.
    /// </summary>
    public static void LooseMission(int level, float time, int money, int killed, int deaths)
    {
        ParseLogger.LooseMission(level, time, money, killed, deaths);
        FlurryLogger.LooseMission(level, time, money, killed, deaths);
    }

    /// <summary>
    /// Quest task states are forwarded as an array, so both loggers get the per-task outcome of the
    /// mission.
    /// </summary>
    public static void WinMission(int level, float time, int money, int stars, int mCoins, int killedMobs, int killedTurrets, int deaths, QuestTaskState[] states)
    {
        ParseLogger.WinMission(level, time, money, stars, mCoins, killedMobs, killedTurrets, deaths, states);
        FlurryLogger.WinMission(level, time, money, stars, mCoins, killedMobs, killedTurrets, deaths, states);
    }

    #endregion

    public static void BuyItem(string id, int price)
    {
        ParseLogger.BuyItem(id, price);
        FlurryLogger.BuyItem(id, price);
    }

    public static void BuyMCoins(string id)
    {
        ParseLogger.BuyMCoins(id);
        FlurryLogger.BuyMCoins(id);
    }

    public static void UseMCoins(string id, int amount, int skillLevel)
    {
        ParseLogger.UseMCoins(id, amount, skillLevel);
        FlurryLogger.UseMCoins(id, amount, skillLevel);
    }

    public static void UseStars(string id, int amount)
    {
        ParseLogger.UseStars(id, amount);
        FlurryLogger.UseStars(id, amount);
    }

    /// <summary>
    /// Every field is a string, with the mission number and time already formatted by the caller;
    /// only Flurry gets this event.
    /// </summary>
    public static void HeroKilled(string missionNumber, string heroType, int level, string time)
    {
        FlurryLogger.HeroKilled(missionNumber, heroType, level, time);
    }

    public static void RespawnBought()
    {
        FlurryLogger.RespawnBought();
    }

    /// <summary>
    /// This and the two handlers below carry no data beyond the event name.
    /// </summary>
    public static void OptionsPressed()
    {
        FlurryLogger.LogSimpleEvent(StatisticsEventType.OptionsPressed);
    }

    public static void StatisticsPressed()
    {
        FlurryLogger.LogSimpleEvent(StatisticsEventType.StatisticsPressed);
    }

    public static void ReplayPressed()
    {
        FlurryLogger.LogSimpleEvent(StatisticsEventType.ReplayPressed);
    }
}
