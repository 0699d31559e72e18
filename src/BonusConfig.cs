/*
 * Describes a pickup bonus that grants a buff, and checks it in two passes. Initialize requires a
 * buff ID and a level of at least 1; ResolveReferences then requires that buff to exist in
 * DataBase.BuffConfigs. Each failure appends a line to message and returns false.
 */
using System;
using Rpg.Behavior;

/// <summary>
/// A bonus that gives a buff to the unit that picks it up.
/// </summary>
[Serializable]
public class BonusConfig : IDatabaseConfig
{
    public string ID;
    public string BuffID;
    /// <summary>
    /// Defaults to 1, the lowest level Initialize accepts.
    /// </summary>
    public int BuffLevel = 1;
    public SoundEffectName Sound = SoundEffectName.None;
    public EffectName EffectID = EffectName.None;
    /// <summary>
    /// Count shows no caption.
    /// </summary>
    public StringName Caption = StringName.Count;

    public bool Initialize(ref string message)
    {
        if (string.IsNullOrEmpty(BuffID))
        {
            message += "BonusConfig " + ID + ": BuffID not specified!\n";
            return false;
        }
        if (BuffLevel < 1)
        {
            message += "BonusConfig " + ID + ": BuffLevel " + BuffLevel + " must be at least 1!\n";
            return false;
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        if (!DataBase.BuffConfigs.Dictionary.ContainsKey(BuffID))
        {
            message += "BonusConfig " + ID + ": Buff " + BuffID + " not found!\n";
            return false;
        }
        return true;
    }
}
