/// <summary>
/// Damage and armor kinds; values index the damage arrays, Count is their size.
/// </summary>
public enum DamageArmorType
{
    Pure = 0,
    Physical = 1,
    Heavy = 2,
    Explosion = 3,
    Count = 4
}
