using System;

/// <summary>
/// How bots play: one entry per mob type.
/// </summary>
[Serializable]
public class AIConfig : IDatabaseConfig
{
    public AIMobConfigs Mobs;

    public bool Initialize(ref string message)
    {
        return Mobs.Initialize(ref message);
    }

    public bool ResolveReferences(ref string message)
    {
        return Mobs.ResolveReferences(ref message);
    }
}
