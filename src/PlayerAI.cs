/// <summary>
/// Exposes a constructor that takes a hero and the world, and a per-frame Update that takes a time
/// step.
/// </summary>
public class PlayerAI
{
    public PlayerAI(Hero hero, World world)
    {
    }

    public void Update(float deltaTime)
    {
    }
}
