/*
 * One out-of-battle shop item with an ID and a price. Initialize rejects a null or empty ID and
 * checks nothing else.
 */
using System;

[Serializable]
public class ShopMetagameItemConfig : IDatabaseConfig
{
    public string ID;
    public int Price;

    public bool Initialize(ref string message)
    {
        if (string.IsNullOrEmpty(ID))
        {
            message += "ShopMetagameItemConfig | Initialize " + ID + " couldn't be empty!\n";
            return false;
        }

        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true; 
    }
}
