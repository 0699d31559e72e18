/*
 * Pairs a damage armor type with its parameter settings.
 */
using System;

[Serializable]
public class ArmorConfig
{
    public DamageArmorType ArmorType;
    public ParameterConfig Parameter;

    /// <summary>
    /// Declaring the typed constructor below removes the implicit parameterless one, so an explicit
    /// empty one keeps it available.
    /// </summary>
    public ArmorConfig()
    {

    }

    public ArmorConfig(DamageArmorType type)
    {
        ArmorType = type;
    }
}
