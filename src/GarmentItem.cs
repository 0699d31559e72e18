/*
 * Equips a piece of clothing by pushing each configured parameter modifier onto the owning unit
 * when the item is constructed, and takes the same modifiers off again in Remove. This item itself
 * serves as the key for both steps.
 */
using UnityEngine;

public class GarmentItem : Item
{
    private ParameterTypeConfig[] _Parameters;

    public GarmentItem(string name, Unit unit) : base(name, unit)
    {
        _Parameters = (_Config as GarmentItemConfig).Parameters;
        for (int i = 0; i < _Parameters.Length; ++i)
        {
            ParameterTypeConfig pc = _Parameters[i];
            // A parameter the unit lacks is logged and skipped, so only the modifiers that were
            // actually added get removed later.
            if (Unit.HasParameter(pc.ParameterType))
            {
                Unit.GetParameter(pc.ParameterType).Add(this, pc.Modifier, pc.Value);
            }
            else
            {
                Debug.LogError("No parameter " + pc.ParameterType + " for unit " + unit.InternalName + " item " + name);
            }
        }
    }

    /// <summary>
    /// Called by the slot when the item is cleared. Each removal uses the same item key and
    /// modifier kind that the constructor used to add it.
    /// </summary>
    public override void Remove()
    {
        for (int i = 0; i < _Parameters.Length; ++i)
        {
            ParameterTypeConfig pc = _Parameters[i];
            if (Unit.HasParameter(pc.ParameterType))
            {
                Unit.GetParameter(pc.ParameterType).Remove(this, pc.Modifier);
            }
        }
    }
}
