/// <summary>
/// A unit that stands on the map: a team's base or barrack.
/// </summary>
public class Building : Entity
{
}
