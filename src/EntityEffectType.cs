/// <summary>
/// Kinds of the timed bonuses of EntityEffect.
/// </summary>
public enum EntityEffectType
{
    DamageBonus,
    HasteBonus,
    RegenerationBonus
}
