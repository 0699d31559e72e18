/// <summary>
/// Where a turret stands on the map.
/// </summary>
public enum TurretType
{
    Basement,
    BarrackTop,
    BarrackBottom,
    Top,
    Bottom
}
