using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Parameter configuration.
/// </summary>
[Serializable]
public class ParameterConfig : FormulaConfig
{
    /// <summary>
    /// The type of the modifier.
    /// </summary>
    public ParameterModifierType Modifier;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterConfig"/> class.
    /// </summary>
    public ParameterConfig()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterConfig"/> class with specified parameters.
    /// </summary>
    /// <param name="modifier">Modifier</param>
    /// <param name="formula">Formula type</param>
    /// <param name="coefs">Coefs</param>
    public ParameterConfig(ParameterModifierType modifier, FormulaType formula, float[] coefs)
        : base(formula, coefs)
    {
        Modifier = modifier;
    }
}
