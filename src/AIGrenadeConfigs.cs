using System;

/// <summary>
/// When a bot throws grenades: the time between throws and the chance to throw at each entity type.
/// </summary>
[Serializable]
public class AIGrenadeConfigs
{
    public float ThrowTime;
    /// <summary>
    /// One chance (0..1) per entity type, in EntityType order.
    /// </summary>
    public float[] Probability;

    public float this[EntityType type]
    {
        get { return Probability[(int)type]; }
    }

    public bool Initialize(MobType mob, ref string message)
    {
        if (Probability == null || Probability.Length != (int)EntityType.Count)
        {
            message += "AIConfig | " + mob + " needs one grenade probability per entity type\n";
            return false;
        }
        return true;
    }
}
