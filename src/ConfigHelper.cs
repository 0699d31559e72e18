/*
 * Evaluates level-based formulas and maps damage kinds to their armor and damage parameter types.
 * FormulaConfig relies on GetValue for values that do not come from a table. It also uses
 * GetRequiredCoefCount to check how many coefficients a formula needs.
 */
using UnityEngine;

/// <summary>
/// Config helper.
/// </summary>
public static class ConfigHelper
{
    /// <summary>
    /// Gets the value from formula
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="config">Config item.</param>
    /// <returns>The value.</returns>
    public static float GetValue(float level, FormulaConfig config)
    {
        return GetValue(level, config.Formula, config.Coefs);
    }

    /// <summary>
    /// Coefficients are read by position, so coefs must hold at least GetRequiredCoefCount(formula)
    /// entries. A formula type not listed in the switch returns 0.
    /// </summary>
    public static float GetValue(float level, FormulaType formula, float[] coefs)
    {
        float result = 0f;
        switch (formula)
        {
            case FormulaType.Const:
                result = coefs[0];
                break;

            case FormulaType.Linear:
                // Example: coefs {2, 5} at level 3 gives 2*3+5 = 11.
                result = coefs[0] * level + coefs[1];
                break;

            case FormulaType.Quadratic:
                // Example: coefs {1, 2, 3} at level 2 gives 1*4 + 2*2 + 3 = 11.
                result = coefs[0] * level * level + coefs[1] * level + coefs[2];
                break;

            case FormulaType.Log:
                // Uses the natural logarithm, so coefs {1, 10, 5} at level 1 gives 10*0+5 = 5. The
                // product coefs[0]*level must be positive for a finite result.
                result = coefs[1] * Mathf.Log(coefs[0] * level) + coefs[2];
                break;

            case FormulaType.MaxValue:
                // MaxValue and MinValue ignore both level and coefs.
                result = float.MaxValue;
                break;

            case FormulaType.MinValue:
                result = float.MinValue;
                break;
        }

        return result;
    }

    /// <summary>
    /// Gets the required coefficients count.
    /// </summary>
    /// <returns>The formula coef count.</returns>
    /// <param name="formula">Formula.</param>
    public static int GetRequiredCoefCount(FormulaType formula)
    {
        switch (formula)
        {
            case FormulaType.Const:
                return 1;

            case FormulaType.Linear:
                return 2;

            case FormulaType.Quadratic:
                return 3;

            case FormulaType.Log:
                return 3;

            default:
                // MaxValue, MinValue and any other type need no coefficients, and
                // FormulaConfig.Initialize then requires Coefs to be null.
                return 0;
        }
    }

    public static ParameterType GetArmorParameter(DamageArmorType type)
    {
        switch (type)
        {
            case DamageArmorType.Pure:
                return ParameterType.ArmorPure;
            case DamageArmorType.Physical:
                return ParameterType.ArmorPhysical;
            case DamageArmorType.Heavy:
                return ParameterType.ArmorHeavy;
            case DamageArmorType.Explosion:
                return ParameterType.ArmorExplosion;
        }

        // A damage type without an armor parameter logs an error and falls back to
        // ParameterType.Noise.
        Debug.LogError("unknown ParameterType for " + type);
        return ParameterType.Noise;
    }

    public static ParameterType GetParameterDamage(DamageArmorType type)
    {
        switch (type)
        {
            case DamageArmorType.Pure:
                return ParameterType.DamagePure;
            case DamageArmorType.Physical:
                return ParameterType.DamagePhysical;
            case DamageArmorType.Heavy:
                return ParameterType.DamageHeavy;
            case DamageArmorType.Explosion:
                return ParameterType.DamageExplosion;
        }

        Debug.LogError("unknown ParameterType for " + type);
        return ParameterType.Noise;
    }

    /// <summary>
    /// Strings that parse as integers sort numerically and come before all others, which are
    /// ordered with string.Compare. For example, "9" sorts before "10", and "5" before "abc".
    /// </summary>
    public static int AlphanumericComparison(string a, string b)
    {
        int numA;
        var isNumberA = int.TryParse(a, out numA);
        int numB;
        var isNumberB = int.TryParse(b, out numB);
        if (isNumberA && isNumberB)
            return numA - numB;
        if (isNumberA && !isNumberB)
            return -1;
        if (!isNumberA && isNumberB)
            return 1;
        return string.Compare(a, b);
    }
}
