/*
 * Editor holder for HeroItemConfigs that adds per-item checks to validation and sorts the items
 * before saving.
 */
using System;
using UnityEngine;

public class HeroItemConfigsEditable : BaseEditable<HeroItemConfigs>
{
    public override bool Validate(ref string message)
    {
        if (!base.Validate(ref message))
            return false;

        // Base validation has passed at this point, so its messages are discarded and only item
        // errors are reported.
        message = string.Empty;

        bool success = true;
        // Checks every item instead of stopping at the first error, so all the messages are
        // collected.
        for (int i = 0; i < Configs.Items.Length; i++)
        {
            var item = Configs.Items[i];

            if (item.RequiredLevel <= 0)
            {
                message += "Required level <= 0 not allowed for " + item.Name + "!\n";
                success = false;
            }

            // Garment items may not be stackable.
            if (item.Stackable && ItemHelper.IsInventoryType(item.SlotType, InventoryType.Garment))
            {
                message += "HeroItemConfig | Initialize: item " + item.Name + " Garment cannot be Stackable!\n";
                success = false;
            }
        }
        return success;
    }

    public override string Save()
    {
        Array.Sort(Configs.Items);
        return base.Save();
    }
}
