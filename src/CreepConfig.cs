/*
 * Creep unit settings, adding nothing to MovableUnitConfig except an explicit parameterless
 * constructor.
 */
using System;

[Serializable]
public class CreepConfig : MovableUnitConfig
{
    public CreepConfig() {
    }
}
