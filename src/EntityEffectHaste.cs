/// <summary>
/// Timed speed bonus. The coefficient is scaled by the hero's BonusEfficiency and added to Speed,
/// keyed by this effect. Terminate removes the entry and then runs the base termination.
/// </summary>
public class EntityEffectHaste : EntityEffect
{
    public EntityEffectHaste(Hero hero, float duration, float coefficient, ParameterModifierType modifier)
        : base(EntityEffectType.HasteBonus, hero, duration, modifier)
    {
        coefficient = hero.GetParameterValue(ParameterType.BonusEfficiency, coefficient);
        hero.GetParameter(ParameterType.Speed).Add(this, _Modifier, coefficient);
    }

    public override void Terminate()
    {
        _Hero.GetParameter(ParameterType.Speed).Remove(this, _Modifier);
        base.Terminate();
    }
}
