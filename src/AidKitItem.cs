/*
 * Applies an aid kit to a target entity by adding health scaled by the using unit's aid-kit
 * multiplier, optionally relative to the target's maximum health, then shows a heal effect before
 * the base use logic runs.
 */
using UnityEngine;

public class AidKitItem : UsableItem
{
    private AidKitItemConfig _aidKitItemConfig;

    public AidKitItem(string name, Unit unit)
        : base(name, unit)
    {
        _aidKitItemConfig = _Config as AidKitItemConfig;
    }

    public override void Use(Entity entity)
    {
        // The config's Health is the base value, and the unit's AidKitUseMultiplier parameter
        // adjusts it. For example, with Health 0.25 and Relative set, a target with HealthMax 400
        // gets 100, provided the parameter leaves 0.25 unchanged.
        float healthValue = Unit.GetParameterValue(ParameterType.AidKitUseMultiplier, _aidKitItemConfig.Health);
        if (_aidKitItemConfig.Relative)
        {
            healthValue *= entity.GetParameterValue(ParameterType.HealthMax);
        }
        // The using unit is passed as the source of the heal.
        entity.AddHealth(Unit, healthValue);
        World.Instance.SpawnHealthEffect(Unit, entity, healthValue);
        base.Use(entity);
    }

    /// <summary>
    /// An aid kit changes no unit parameters, so there is nothing to undo when it leaves a slot.
    /// </summary>
    public override void Remove()
    {
    }
}
