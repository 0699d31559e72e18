/*
 * Groups the missions for one hero and validates all of them, continuing past failures so that
 * every mission's errors reach message.
 */
using System;
using UnityEngine;

[Serializable]
public partial class MissionPackConfig : IDatabaseConfig {

    public HeroType HeroID;
    public int DefaultMission;
    public MissionConfig[] Configs;

    /// <summary>
    /// There is no bounds check: missionIndex must lie in 0..Configs.Length-1, or the array index
    /// throws.
    /// </summary>
    public MissionConfig Get(int missionIndex) {
        return Configs[missionIndex];
    }

    public bool Initialize(ref string message) {
        bool hasErrors = false;
        for (int i = 0; i < Configs.Length; i++)
        {
            if (!Configs[i].Initialize(ref message))
            {
                hasErrors = true;
            }
        }

        if (hasErrors)
        {
            // The log names the hero and DefaultMission, not the index of the mission that failed.
            Debug.LogError("MissionPackConfig " + HeroID + ": " + DefaultMission + " init failed!");
        }
        return !hasErrors;
    }

    public bool ResolveReferences(ref string message) {
        return true;
    }
}
