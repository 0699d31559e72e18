/*
 * Holds the settings of one arena map: a game-time limit, turret levels per side, win and loss
 * rewards, and the barrack setup. Initialize passes validation on to the barrack settings and logs
 * the map ID when they fail.
 */
using System;
using UnityEngine;

[Serializable]
public partial class ArenaConfig : IDatabaseConfig {

    public string MapID;
    public float MaxGameTime = 420.0f;
    public int BlueTurretLevel;
    public int RedTurretLevel;
    public int WinReward;
    public int LooseReward;

    public BarrackConfigs Config;

    public bool Initialize(ref string message) {
        if (!Config.Initialize(ref message))
        {
            Debug.LogError("ArenaConfig " + MapID + " initialization failed!");
            return false;
        }
        return true;
    }

    public bool ResolveReferences(ref string message) {
        return true;
    }
}
