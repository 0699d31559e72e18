using System;

/// <summary>
/// A fixed modifier of one parameter, as worn items give it.
/// </summary>
[Serializable]
public class ParameterTypeConfig
{
    public ParameterType ParameterType;
    public ParameterModifierType Modifier;
    public float Value;

    /// <summary>
    /// A relative modifier must not be negative.
    /// </summary>
    public bool Initialize(ref string message)
    {
        if ((Modifier == ParameterModifierType.RelativeStackable || Modifier == ParameterModifierType.RelativeNonstackable) && Value < 0)
        {
            message += "ParameterTypeConfig " + ParameterType + ": relative value " + Value + " is negative!\n";
            return false;
        }
        return true;
    }
}
