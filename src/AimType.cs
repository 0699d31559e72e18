/// <summary>
/// How a usable item is aimed.
/// </summary>
public enum AimType
{
    Target,
    Area
}
