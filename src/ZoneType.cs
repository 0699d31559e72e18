/// <summary>
/// Shape of a visibility or weapon zone.
/// </summary>
public enum ZoneType
{
    Circle,
    Sector
}
