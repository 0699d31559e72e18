using System;

[Serializable]
public class BarrackWaveConfig
{
    /// <summary>
    /// Gets the spawn time.
    /// </summary>
    /// <value>The time.</value>
    public float Time;
    /// <summary>
    /// Gets the mobs.
    /// </summary>
    /// <value>The mobs.</value>
    public string[] Mobs;
    /// <summary>
    /// Gets the spawn interval.
    /// </summary>
    /// <value>The spawn interval.</value>
    public PairMinMax SpawnInterval;
    /// <summary>
    /// Gets the required hero level.
    /// </summary>
    /// <value>The required hero level.</value>
    public int RequiredHeroLevel;
}
