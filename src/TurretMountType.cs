/// <summary>
/// Where a turret stands.
/// </summary>
public enum TurretMountType
{
    Field,
    Barrack,
    Basement
}
