/// <summary>
/// A team's barrack on a lane.
/// </summary>
public class Barrack : Building
{
}
