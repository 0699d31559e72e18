/*
 * Holds one mission's map, per-side mob difficulty and turret levels, barrack setup, quest and
 * hero settings. Initialize validates the quest, barrack and hero parts in that order and keeps
 * going after a failure, so message collects every part's errors before one combined result is
 * returned.
 */
using System;
using UnityEngine;

[Serializable]
public partial class MissionConfig : IDatabaseConfig {

    public string MapID;
    public float BlueMobDifficulty;
    public float RedMobDifficulty;
    public int BlueTurretLevel;
    public int RedTurretLevel;
    public BarrackConfigs Config;
    public MissionQuestConfig Quest;
    public MissionHeroConfig Heroes;

    public bool Initialize(ref string message) {
        bool hasErrors = false;
        if (!Quest.Initialize(ref message))
        {
            hasErrors = true;
        }

        if (!Config.Initialize(ref message))
        {
            hasErrors = true;
        }
        if (!Heroes.Initialize(ref message))
        {
            hasErrors = true;
        }
        if (hasErrors)
        {
            Debug.LogError(MapID + " init failed!");
        }
        return !hasErrors;
    }

    public bool ResolveReferences(ref string message) {
        return true;
    }
}
