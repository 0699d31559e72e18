/*
 * Serializable per-team list of spawn waves for a barrack, with clamped wave lookup. Its database
 * hooks perform no checks and always succeed.
 */
using System;
using UnityEngine;

[Serializable]
public partial class BarrackConfig : IDatabaseConfig
{
    public TeamType Team;
    public BarrackWaveConfig[] Waves;
    public float FirstWaveTime = 1f;
    /// <summary>
    /// Gets the barrack wave config.
    /// </summary>
    /// <returns>The get.</returns>
    /// <param name="index">Index.</param>
    public BarrackWaveConfig Get(int index)
    {
        // Out-of-range indexes snap to the nearest wave. With 3 waves, index 7 returns Waves[2]
        // and index -1 returns Waves[0].
        index = Mathf.Clamp(index, 0, Waves.Length - 1);
        return Waves[index];
    }

    public bool Initialize(ref string message)
    {
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
