using Rpg.Behavior;

namespace Rpg.Behavior
{
    /// <summary>
    /// Every value is explicit, so reordering members keeps their numbers; each number must stay
    /// unique, and new kinds go after 26.
    /// </summary>
    public enum BehaviorType
    {
        Persistent = 0,
        Aura = 1, // на радиус
        Temporary = 2,
        MultipleTargets = 3, // на нескольких целей
        Usable = 4,
        LifeForKill = 5, // хил цели за убийство
        ApplyBuffs = 6,
        MadeDamage = 7,
        MassHeal = 8,
        NextShoot = 9,
        TemporaryAddition = 10,
        EntityDistance = 11, // от дистанции до цели
        LifeForDamage = 12,
        EventBuff = 13,
        HealthChanged = 14,
        ModifyParameter = 15,
        BattleLevel = 16,
        UseItem = 17,
        ReduceCooldown = 18,
        ItemPrice = 19,
        Death = 20,
        DamageInRadius = 21,
        ClearParameterAura = 22,
        WeaponChangedRange = 23,
        EventState = 24,
        WeaponStackBonus = 25,
        Respawn = 26,
    }
}
