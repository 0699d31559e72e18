/*
 * Top-level mission data: one arena config and one mission pack per hero. Get finds a pack by
 * hero, and Initialize validates every pack and then the arena, combining the results.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionPacksConfig : IDatabaseConfig {
    public ArenaConfig ArenaConfig;
    public MissionPackConfig[] Configs;

    /// <summary>
    /// A linear search that returns the first pack whose HeroID matches. It logs and returns null
    /// when there is none, so callers must handle null.
    /// </summary>
    public MissionPackConfig Get(HeroType heroID) {
        for (int i = 0; i < Configs.Length; i++)
        {
            if (Configs[i].HeroID == heroID)
            {
                return Configs[i];
            }
        }
        Debug.LogError("Mission for hero " + heroID + " not found");
        return null;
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

        // Runs even when a pack failed, so arena errors are also reported.
        if (!ArenaConfig.Initialize(ref message))
        {
            hasErrors = true;
        }
        
        if (hasErrors)
        {
            Debug.LogError("MissionPacksConfig initialization failed!");
        }
        return !hasErrors;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
