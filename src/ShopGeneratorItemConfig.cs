/*
 * One generator quota: how many items of a slot type the battle shop should offer. Initialize
 * rejects the SlotType.Count member and negative counts. A count of zero passes and yields no
 * items for that slot.
 */
using System;

[Serializable]
public class ShopGeneratorItemConfig : IDatabaseConfig {
    public SlotType SlotType;
    public int Count = 2;

    public bool Initialize(ref string message)
    {
        if (SlotType == global::SlotType.Count)
        {
            message += "ShopGeneratorItemConfig SlotType cannoot be Count if InventoryType.Garment!\n";
            return false;
        }
        if (Count < 0)
        {
            message += "Count shold be positive!\n";
            return false;
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
