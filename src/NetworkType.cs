/// <summary>
/// Account networks; Bnet is the game's own account server, the same as None (a plain login).
/// </summary>
public enum NetworkType
{
    None = 0,
    Bnet = 0,
    GameCenter = 1
}
