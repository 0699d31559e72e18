/*
 * Holds the list of in-app purchase configs. It finds one by product ID, lists all product IDs,
 * and validates each entry in order.
 */
using System;

[Serializable]
public class InAppConfigs : IDatabaseConfig
{
    public InAppConfig[] Configs;

    /// <summary>
    /// A linear search that returns the first entry whose product ID (its Android ID) equals
    /// productID, or null when none match.
    /// </summary>
    public InAppConfig GetByProductID(string productID) {
        for (int i = 0; i < Configs.Length; i++)
        {
            if (Configs[i].GetProductID() == productID)
            {
                return Configs[i];
            }
        }
        return null;
    }

    public string[] GetProductsList() {
        // One slot per config, in the same order as Configs.
        string[] list = new string[Configs.Length];
        for (int i = 0; i < Configs.Length; i++)
        {
            list[i] = Configs[i].GetProductID();
        }
        return list;
    }

    public bool Initialize(ref string message) {
        for (int i = 0; i < Configs.Length; i++)
        {
            // Stops at the first failing entry, so later entries are not checked.
            if (!Configs[i].Initialize(ref message))
            {
                message += "InAppConfigs[ " + i + " ] init failed!\n";
                return false;
            }
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
