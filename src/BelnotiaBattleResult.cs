/// <summary>
/// Result of a PVP battle as the account server records it.
/// </summary>
public enum BelnotiaBattleResult
{
    Won = 0,
    Lost = 1
}
