using System;

/// <summary>
/// How a bot of one mob type plays: the items it starts with, the share of health below which it
/// heals, and its grenades.
/// </summary>
[Serializable]
public class AIMobConfig
{
    public MobType MobType;
    public string[] Items;
    public float HealthMinRelativeValue;
    public AIGrenadeConfigs Grenades;

    public bool Initialize(ref string message)
    {
        if (HealthMinRelativeValue < 0f || HealthMinRelativeValue > 1f)
        {
            message += "AIConfig | " + MobType + " HealthMinRelativeValue must be within 0..1\n";
            return false;
        }
        return Grenades.Initialize(MobType, ref message);
    }
}
