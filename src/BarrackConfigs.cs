/*
 * Collection of per-team barrack configs, looked up by team with a linear scan. Initialization
 * forwards to each entry and reports failure if any entry failed.
 */
using System;
using UnityEngine;

[Serializable]
public partial class BarrackConfigs : IDatabaseConfig
{
    public BarrackConfig[] Configs;

    /// <summary>
    /// Gets the barrack config.
    /// </summary>
    /// <returns>The get.</returns>
    /// <param name="team">Team.</param>
    public BarrackConfig Get(TeamType team)
    {
        // Returns the first entry whose Team matches, so a duplicated team hides the later
        // entries.
        for (int i = 0; i < Configs.Length; i++)
        {
            if (Configs[i].Team == team)
                return Configs[i];
        }

        // When no entry matches, the error is logged and the caller receives null.
        Debug.LogError("BarrackConfig for team " + team + " not found");
        return null;
    }

    public bool Initialize(ref string message)
    {
        bool success = true;
        // Every entry is initialized even after a failure, so the messages from all entries
        // accumulate.
        for (int i = 0; i < Configs.Length; i++)
        {
            if (!Configs[i].Initialize(ref message))
                success = false;
        }
        return success;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
