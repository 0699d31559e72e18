/// <summary>
/// Hero pick rules of a PVP match; values index Config's match names.
/// </summary>
public enum MatchType
{
    None = -1,
    UnlimitedPick = 0,
    MirrorPick = 1,
    Random = 2
}
