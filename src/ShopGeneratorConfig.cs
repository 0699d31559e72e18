/*
 * Settings for the battle shop generator: per-slot-type item quotas, a refresh delay, and the
 * level window used when picking items. Initialize requires at least one restriction and allows no
 * two for the same slot type.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopGeneratorConfig : IDatabaseConfig {
    public ShopGeneratorItemConfig[] Restrictions;
    public int RefrashDelay = 180;
    /// <summary>
    /// GenerateShop treats items as eligible when their RequiredLevel runs from level minus
    /// LevelShiftMin up to level plus LevelShiftMax.
    /// </summary>
    public int LevelShiftMin = 2;
    public int LevelShiftMax = 2;

    public bool Initialize(ref string message)
    {
        if (Restrictions == null || Restrictions.Length == 0)
        {
            message += "ShopGeneratorConfig Restrictions couldn't be empty!\n";
            return false;
        }

        // Only the keys are used, to spot a repeated slot type; the stored counts are never read.
        Dictionary<SlotType, int> keyDict = new Dictionary<SlotType, int>();
        for (int i = 0; i < Restrictions.Length; i++)
        {
            SlotType type = Restrictions[i].SlotType;
            if (keyDict.ContainsKey(type))
            {
                message += "ShopGeneratorConfig duplicate Restrictions to the same slot type!\n";
                return false;
            }
            keyDict.Add(type, Restrictions[i].Count);
        }

        keyDict.Clear();
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }

}
