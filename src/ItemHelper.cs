/*
 * Maps each item type to the equipment slot it occupies, and each slot to an inventory category,
 * then uses those mappings to build the matching slot and item objects for a unit. The other
 * lookups here build on the two switches in GetSlotType and GetInventoryType(SlotType). Adding an
 * item type means extending the first switch, and a new slot also needs a case in the second. Any
 * value without a case raises a plain Exception rather than returning a default.
 */
using UnityEngine;

using System;

public class ItemHelper
{
    public static SlotType GetSlotType(ItemType itemType)
    {
        switch(itemType) {
            case ItemType.Pistol:
            case ItemType.AssaultRifle:
            case ItemType.Shotgun:
            case ItemType.Sight:
            case ItemType.Ammo:
            case ItemType.Clips:
            case ItemType.SniperRifle:
                return SlotType.Arm;
            case ItemType.Helmet:
            case ItemType.Binoculars:
                return SlotType.Head;
            case ItemType.BulletproofVest:
                return SlotType.Body;
            case ItemType.Boots:
            case ItemType.Trainers:
                return SlotType.Legs;
            case ItemType.AidKit:
                return SlotType.AidKit;
            case ItemType.Grenade:
                return SlotType.Grenade;
        }
        
        // Reached for any item type not listed above, including integers cast to ItemType that
        // match no case.
        throw new Exception("ItemHelper | unknown ItemType: "+itemType);
    }

    public static bool IsSlotType(ItemType itemType, SlotType type)
    {
        return type == GetSlotType(itemType);
    }

    public static InventoryType GetInventoryType(ItemType itemType)
    {
        // Two-step lookup, for example Helmet gives Head, which gives Garment.
        SlotType type = GetSlotType(itemType);
        return GetInventoryType(type);
    }

    public static bool IsInventoryType(ItemType itemType, InventoryType type)
    {
        return type == GetInventoryType(GetSlotType(itemType));
    }

    public static bool IsInventoryType(SlotType slotType, InventoryType type)
    {
        return type == GetInventoryType(slotType);
    }

    public static InventoryType GetInventoryType(SlotType type)
    {
        switch(type) {
            case SlotType.Head:
            case SlotType.Body:
            case SlotType.Legs:
            case SlotType.Arm:
                return InventoryType.Garment;
                
            case SlotType.Grenade:
            case SlotType.AidKit:
                return InventoryType.Consumable;
        }
        
        throw new Exception("ItemHelper | unknown InventoryType: "+type);
    }

    public static bool IsInventorySlot(ItemType itemType, InventoryType inventory)
    {
        return inventory == GetInventoryType(itemType);
    }

    public static InventorySlot CreateItemSlot(Unit owner, SlotType slotType)
    {
        InventoryType inventory = GetInventoryType(slotType);

        // The category alone picks the slot class, and the slot type is passed through unchanged
        // so the slot knows which equipment position it represents.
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
                // Consumables need a distinct item class per slot. A consumable slot not listed
                // here breaks out of the switch and reaches the exception below.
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
