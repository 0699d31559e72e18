/// <summary>
/// A hero's pose: sitting lowers the hero and stops it moving.
/// </summary>
public enum PoseName
{
    Walk,
    Sit
}
