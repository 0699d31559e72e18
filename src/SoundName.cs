/// <summary>
/// Flat sounds; the value indexes SoundManager.Clips, None plays nothing.
/// </summary>
public enum SoundName
{
    None = -1,
    Click,
    BuyItem,
    LevelUp
}
