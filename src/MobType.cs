/// <summary>
/// Kinds of mobs; the names prefix their sprite animations.
/// </summary>
public enum MobType
{
    Soldier,
    Heavy
}
