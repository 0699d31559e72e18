/*
 * Fetches the remote config once, hands it to Config.Setup, and lets analytics events through only
 * when that worked. Init starts an async fetch, and OnConfigLoaded runs when the fetch completes
 * and moves State to Success or Failed. Every assignment to State raises OnStateChanged. Each
 * public event method builds a dictionary of dimensions and passes it to Track, which drops the
 * event unless Enabled is set and State is Success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

/// <summary>
/// The remote config and the analytics of the remote services. Init fetches the config and sets up
/// Config with it; the events are tracked only once that has succeeded.
/// </summary>
public static class ParseLogger
{
    /// <summary>
    /// Track sends nothing while this is false, even after the config loaded.
    /// </summary>
    public static bool Enabled;
    /// <summary>
    /// Raised on every assignment to State, so listeners see Initalizing first and then Success or
    /// Failed.
    /// </summary>
    public static Action OnStateChanged;

    private static ParseLoggerState _State = ParseLoggerState.None;

    public static ParseLoggerState State
    {
        get { return _State; }
        private set
        {
            _State = value;
            if (OnStateChanged != null)
                OnStateChanged();
        }
    }

    /// <summary>
    /// The player's id in the analytics: the account's user id.
    /// </summary>
    public static string ProfileID
    {
        get { return Config.BelnotiaUserID.ToString(); }
    }

    public static void Init()
    {
        // A second Init during a running fetch is ignored. From None, Success or Failed a new
        // fetch starts, so Init can retry after a failure.
        if (State == ParseLoggerState.Initalizing)
            return;

        State = ParseLoggerState.Initalizing;
        ParseConfig.GetAsync().ContinueWith(OnConfigLoaded);
    }

    private static void OnConfigLoaded(Task<ParseConfig> task)
    {
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogError("ParseLogger | the remote config could not be loaded: " + task.Exception);
            State = ParseLoggerState.Failed;
            return;
        }

        // A config that Config.Setup cannot read is logged and ends in Failed, like a fetch that
        // did not complete.
        try
        {
            Config.Setup(task.Result);
        }
        catch (Exception e)
        {
            Debug.LogError("ParseLogger | the remote config is wrong: " + e.Message);
            State = ParseLoggerState.Failed;
            return;
        }

        // Setup returning is not enough: State becomes Success only when Config.Data was filled.
        State = Config.Data != null ? ParseLoggerState.Success : ParseLoggerState.Failed;
    }

    private static void Track(string name, Dictionary<string, string> dimensions)
    {
        if (!Enabled || State != ParseLoggerState.Success)
            return;

        // Writes the profile key into the caller's dictionary, overwriting any profile entry
        // already there.
        dimensions["profile"] = ProfileID;
        // The returned task is not waited on, so a failed send is not reported here.
        ParseAnalytics.TrackEventAsync(name, dimensions);
    }

    public static void StartMission()
    {
        Track(StatisticsEventType.StartMission, new Dictionary<string, string>());
    }

    public static void EndMission(string result, float time)
    {
        // The "0" format rounds time to whole seconds, so 12.6 is sent as 13.
        Track(StatisticsEventType.ExitMission, new Dictionary<string, string> { { "result", result }, { "time", time.ToString("0") } });
    }

    public static void StartPvpBattle()
    {
        Track(StatisticsEventType.PvpBattle, new Dictionary<string, string>());
    }

    public static void EndPvpBattle(PvpBattleInfo battleInfo)
    {
        // Reads the counts of BlueTeam and RedTeam, so both lists must be set.
        Track(StatisticsEventType.EndPvpBattle, new Dictionary<string, string> {
            { "map", battleInfo.MapID }, { "winTeam", battleInfo.WinTeam.ToString() }, { "finished", battleInfo.Finished.ToString() },
            { "time", battleInfo.GameTime.ToString() }, { "blue", battleInfo.BlueTeam.Count.ToString() }, { "red", battleInfo.RedTeam.Count.ToString() } });
    }

    public static void LooseMission(int level, float time, int money, int killed, int deaths)
    {
        Track(StatisticsEventType.LooseMission, new Dictionary<string, string> {
            { "level", level.ToString() }, { "time", time.ToString("0") }, { "money", money.ToString() },
            { "killed", killed.ToString() }, { "deaths", deaths.ToString() } });
    }

    public static void WinMission(int level, float time, int money, int stars, int mCoins, int killedMobs, int killedTurrets, int deaths, QuestTaskState[] states)
    {
        // tasks joins each state's name with commas, so two tasks give "Completed,Failed". A null
        // states array throws in Array.ConvertAll.
        Track(StatisticsEventType.WinMission, new Dictionary<string, string> {
            { "level", level.ToString() }, { "time", time.ToString("0") }, { "money", money.ToString() },
            { "stars", stars.ToString() }, { "mcoins", mCoins.ToString() }, { "killedMobs", killedMobs.ToString() },
            { "killedTurrets", killedTurrets.ToString() }, { "deaths", deaths.ToString() },
            { "tasks", string.Join(",", Array.ConvertAll(states, s => s.ToString())) } });
    }

    public static void BuyItem(string id, int price)
    {
        Track(StatisticsEventType.BuyItem, new Dictionary<string, string> { { "item", id }, { "price", price.ToString() } });
    }

    public static void BuyMCoins(string id)
    {
        Track(StatisticsEventType.BuyMCoins, new Dictionary<string, string> { { "product", id } });
    }

    public static void UseMCoins(string id, int amount, int skillLevel)
    {
        Track(StatisticsEventType.UseMCoins, new Dictionary<string, string> { { "item", id }, { "amount", amount.ToString() }, { "level", skillLevel.ToString() } });
    }

    public static void UseStars(string id, int amount)
    {
        Track(StatisticsEventType.UseStars, new Dictionary<string, string> { { "item", id }, { "amount", amount.ToString() } });
    }
}
