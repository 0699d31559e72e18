/*
 * Holds the bot settings of each mob type and checks them in two passes. Initialize looks at this
 * list alone: it rejects a mob type listed twice and lets each entry check itself.
 * ResolveReferences compares the list with DataBase: every mob type in MobConfigs needs an entry
 * here, and every starting item must be a key of ItemConfigs.Dictionary. Both passes stop at the
 * first problem, add a line to message and return false.
 */
using System;

/// <summary>
/// The bot settings of every mob type, found by type.
/// </summary>
[Serializable]
public class AIMobConfigs
{
    public AIMobConfig[] Configs;

    public AIMobConfig this[MobType type]
    {
        // Array.Find gives the first entry of the type, or null when there is none;
        // ResolveReferences relies on that null.
        get { return Array.Find(Configs, c => c.MobType == type); }
    }

    public bool Initialize(ref string message)
    {
        for (int i = 0; i < Configs.Length; i++)
        {
            // FindIndex gives the first position holding this mob type, so a later copy fails. For
            // types [A, B, A], i = 2 finds index 0 and stops.
            if (Array.FindIndex(Configs, c => c.MobType == Configs[i].MobType) != i)
            {
                message += "AIConfig | duplicated mob type " + Configs[i].MobType + "\n";
                return false;
            }
            if (!Configs[i].Initialize(ref message))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Every mob type in MobConfigs needs an entry, and every item must exist.
    /// </summary>
    public bool ResolveReferences(ref string message)
    {
        for (int i = 0; i < DataBase.MobConfigs.Configs.Length; i++)
        {
            MobType type = DataBase.MobConfigs.Configs[i].MobType;
            if (this[type] == null)
            {
                message += "AIConfig | no settings for mob type " + type + "\n";
                return false;
            }
        }
        for (int i = 0; i < Configs.Length; i++)
        {
            for (int j = 0; j < Configs[i].Items.Length; j++)
            {
                // An entry whose Items array is empty passes this loop.
                if (!DataBase.ItemConfigs.Dictionary.ContainsKey(Configs[i].Items[j]))
                {
                    message += "AIConfig | " + Configs[i].MobType + " item " + Configs[i].Items[j] + " not found!\n";
                    return false;
                }
            }
        }
        return true;
    }
}
