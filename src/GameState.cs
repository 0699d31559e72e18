/// <summary>
/// Stages of a battle; units stream their state only in Game.
/// </summary>
public enum GameState
{
    None,
    Waiting,
    Game,
    End
}
