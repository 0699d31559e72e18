/*
 * Holds the items of the out-of-battle shop and validates them: every ID must be unique and each
 * item must pass its own checks. Both Initialize and ResolveReferences stop at the first failure
 * and append that item's ID to message.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopMetagameConfig : IDatabaseConfig
{
    public ShopMetagameItemConfig[] Configs;

    public bool Initialize(ref string message)
    {
        // List.Contains scans the whole list, so the duplicate check grows quadratically with the
        // item count.
        List<string> idsKeeper = new List<string>() ;
        for (int i = 0; i < Configs.Length; i++)
        {
            // The duplicate check runs before the item's own validation, so a repeated ID is
            // reported even when the item would also fail.
            if (idsKeeper.Contains(Configs[i].ID)) {
                message += "ShopMetagameConfig | Initialize duplicated itemID " + Configs[i].ID + "\n";
                return false;
            }
            if (!Configs[i].Initialize(ref message)) {
                message += "ShopMetagameConfig | Initialize " + Configs[i].ID + " failed\n";
                return false;
            }
            idsKeeper.Add(Configs[i].ID);
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        for (int i = 0; i < Configs.Length; i++)
        {
            if (!Configs[i].ResolveReferences(ref message))
            {
                message += "ShopMetagameConfig | ResolveReferences " + Configs[i].ID + " failed\n";
                return false;
            }
        }
        return true;
    }
}
