/*
 * Holds PVP rating values for a victory, a defeat and kills of a base, hero, turret or mob. Its
 * database hooks accept any values.
 */
using System;

[Serializable]
public class PvpRatingConfig : IDatabaseConfig
{
    public int Victory;
    public int Defeat;
    public float KillBase;
    public float KillHero;
    public float KillTurret;
    public float KillMob;

    public bool Initialize(ref string message)
    {
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
