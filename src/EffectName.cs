/// <summary>
/// Visual effects; None means no effect.
/// </summary>
public enum EffectName
{
    None = -1,
    BloodStroke,
    DangerZone,
    Explosion,
    GreenZone,
    HitShield,
    LevelUp,
    MetalHit,
    TowerFire,
    TowerSmoke
}
