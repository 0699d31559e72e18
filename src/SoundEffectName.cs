/// <summary>
/// Positional sound effects; None means no sound.
/// </summary>
public enum SoundEffectName
{
    None = -1,
    Destroy
}
