/// <summary>
/// Kinds of entities.
/// </summary>
public enum EntityType
{
    Hero,
    Mob,
    Turret,
    Count
}
