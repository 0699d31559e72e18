using System;

/// <summary>
/// A playable hero: a movable unit with its own weapon timing and automatic play.
/// </summary>
[Serializable]
public class HeroConfig : MovableUnitConfig
{
    public HeroType HeroType;
    public float WeaponRangeTime;
    public bool Automove;
    public bool Autoattack;
    public float ViewTargetAngle;
    public float GoldPerSecond;
}
