/// <summary>
/// Kinds of weapons.
/// </summary>
public enum WeaponType
{
    Rifle,
    Cannon
}
