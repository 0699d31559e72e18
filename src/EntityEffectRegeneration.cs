/// <summary>
/// Timed healing effect. The constructor scales the heal rate by BonusEfficiency. Each Update heals
/// deltaTime times that rate; for the relative modifier kinds it also multiplies by HealthMax. For
/// example, rate 0.02 over 0.5 s with HealthMax 200 heals 2. Other modifier kinds heal 0. Healing
/// comes before the base countdown, so the final frame still heals.
/// </summary>
public class EntityEffectRegeneration : EntityEffect
{
    private float _HealPerSecond;

    public EntityEffectRegeneration(Hero hero, float duration, float healPerSecond, ParameterModifierType modifier)
        : base(EntityEffectType.RegenerationBonus, hero, duration, modifier)
    {
        _HealPerSecond = hero.GetParameterValue(ParameterType.BonusEfficiency, healPerSecond);
    }

    public override void Update(float deltaTime)
    {
        float f = 0.0f;
        switch (_Modifier)
        {
            case ParameterModifierType.AbsoluteStackable:
            case ParameterModifierType.AbsoluteNonstackable:
                f = deltaTime * _HealPerSecond;
                break;
            case ParameterModifierType.RelativeStackable:
            case ParameterModifierType.RelativeNonstackable:
                f = deltaTime * _HealPerSecond * _Hero.GetParameterValue(ParameterType.HealthMax);
                break;
        }

        _Hero.AddHealth(_Hero, f);
        base.Update(deltaTime);
    }
}
