/// <summary>
/// Floating captions; the value indexes the caption pools of CaptionEffectManager.
/// </summary>
public enum CaptionEffectName
{
    Damage,
    Shield,
    Money,
    Experience,
    Health,
    Bonus
}
