/// <summary>
/// Timed physical-damage bonus. The constructor scales the coefficient by the hero's
/// BonusEfficiency and adds it to DamagePhysical, keyed by this effect. Terminate removes that
/// entry before the base termination runs.
/// </summary>
public class EntityEffectDamage : EntityEffect
{
    public EntityEffectDamage(Hero hero, float duration, float coefficient, ParameterModifierType modifier)
        : base(EntityEffectType.DamageBonus, hero, duration, modifier)
    {
        coefficient = hero.GetParameterValue(ParameterType.BonusEfficiency, coefficient);
        _Hero.GetParameter(ParameterType.DamagePhysical).Add(this, _Modifier, coefficient);
    }

    public override void Terminate()
    {
        _Hero.GetParameter(ParameterType.DamagePhysical).Remove(this, _Modifier);
        base.Terminate();
    }
}
