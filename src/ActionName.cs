/// <summary>
/// What a unit is doing; sent as a byte.
/// </summary>
public enum ActionName
{
    Stand,
    Move
}
