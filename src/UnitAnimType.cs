/// <summary>
/// Static string names for the Walk, Shoot and Idle animations.
/// </summary>
public static class UnitAnimType
{
    public static string Walk = "Walk";
    public static string Shoot = "Shoot";
    public static string Idle = "Idle";
}
