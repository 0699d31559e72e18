/// <summary>
/// The kind of a player in a room; a human player is marked Player and counted as Human.
/// </summary>
public enum PlayerType
{
    Player = 0,
    Human = Player
}
