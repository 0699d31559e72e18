using System;

/// <summary>
/// The slots and items of a unit, made by kind (joined once the battle builds).
/// </summary>
public partial class ItemHelper
{
    /// <summary>
    /// The slot class follows the inventory kind, so moving a slot to another kind in
    /// GetInventoryType changes its class here too.
    /// </summary>
    public static InventorySlot CreateItemSlot(Unit owner, SlotType slotType)
    {
        InventoryType inventory = GetInventoryType(slotType);

        switch(inventory) {
            case InventoryType.Garment:
                return new InventorySlot(owner, slotType);
            case InventoryType.Consumable:
                return new UsableSlot(owner, slotType);
        }
        
        throw new Exception("ItemHelper | unknown InventoryType: "+inventory);
    }

    public static Item CreateItem(string name, SlotType slotType, Unit owner)
    {
        InventoryType inventory = GetInventoryType(slotType);

        switch(inventory) {
            case InventoryType.Garment:
                return new GarmentItem(name, owner);
            
            case InventoryType.Consumable:
                // This switch must name every slot that GetInventoryType maps to Consumable. Any
                // other slot falls through the break to the exception.
                switch(slotType) {
                    case SlotType.AidKit:
                        return new AidKitItem(name, owner);
                    case SlotType.Grenade:
                        return new GrenadeItem(name, owner);
                }
                break;
        }

        throw new Exception("ItemHelper | unknown SlotType: "+slotType+ " name = "+name);
    }
}
