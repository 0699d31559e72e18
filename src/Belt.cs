/*
 * Holds a hero's fixed belt of two usable slots and relays each slot's change to OnSlotUpdated as
 * an (index, slot) pair. Items are added by config name. AddItem checks that the config is a
 * consumable and that HasSpace agrees, then PutItems either stacks onto a slot already holding
 * that name or fills the first empty slot with an item built by reflection. Removal goes by item
 * reference and clears the whole slot through Reset.
 */
using UnityEngine;
using System;

public class Belt : ISlotCollection
{
    private const int BELT_SLOTS_COUNT = 2;

    private Hero _Owner;
    private UsableSlot[] _Slots;
    public Action<int, UsableSlot> OnSlotUpdated;

    public Belt(Hero hero)
    {
        _Owner = hero;
        _Slots = new UsableSlot[BELT_SLOTS_COUNT];
        for (int i = 0; i < BELT_SLOTS_COUNT; i++)
        {
            // The two consumable slots: grenades, then aid kits.
            _Slots[i] = new UsableSlot(_Owner, SlotType.Grenade + i);
            _Slots[i].OnUpdated += _OnSlotUpdated;
        }
    }

    /// <summary>
    /// The index comes from a reference search over the belt's slots, so a slot the belt does not
    /// own would be reported as -1.
    /// </summary>
    private void _OnSlotUpdated(InventorySlot slot)
    {
        if (OnSlotUpdated != null)
        {
            // impl for single type!
            OnSlotUpdated(GetIndexBySlot(slot), slot as UsableSlot);
        }
    }

    public int GetIndexBySlot(InventorySlot slot)
    {
        for (int i = 0; i < _Slots.Length; i++)
        {
            if (_Slots[i] == slot)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first non-empty slot whose item has this name, or null when no slot matches.
    /// </summary>
    public UsableSlot SearchItem(string name)
    {
        for (int i = 0; i < _Slots.Length; i++)
        {
            if (!_Slots[i].IsEmpty && _Slots[i].UsableItem.Name == name)
            {
                return _Slots[i];
            }
        }
        return null;
    }

    public int Lenght
    {
        get
        {
            return _Slots.Length;
        }
    }

    public InventorySlot AddItem(string type)
    {
        int amount = 1;

        Debug.Log("AddItem to Belt " + type);
        

        HeroItemConfig itemCfg = DataBase.HeroItemConfigs[type];
        if (itemCfg.InventoryType != InventoryType.Consumable)
        {
            Debug.LogError("Invalid item inventory type " + itemCfg.InventoryType);
            return null;
        }

        bool hasSpace = HasSpace(type);
        if (!hasSpace)
        {
            Debug.LogError("Not enough space for " + amount + " of " + type);
            return null;
        }

        return PutItems(type, amount);
    }

    public UsableSlot this[int index]
    {
        get
        {
            return _Slots[index];
        }
    }

    /// <summary>
    /// Matching is by reference. Reset sets Amount to 0, which makes the slot call Remove on the
    /// item and drop it, so the whole stack goes rather than one unit.
    /// </summary>
    public bool RemoveItem(Item item)
    {
        for (int i = 0; i < _Slots.Length; i++)
        {
            if (_Slots[i].Item == item)
            {
                _Slots[i].Reset();
                return true;
            }
        }
        Debug.LogError("Item not found " + item.Name);
        return false;
    }

    public bool HasSpace(string id)
    {
        return false;
    }

    /// <summary>
    /// Does the same reference search as GetIndexBySlot and returns -1 when the slot is not one of
    /// the belt's.
    /// </summary>
    public int GetSlotIndex(InventorySlot slot)
    {
        for (int i = 0; i < _Slots.Length; i++)
        {
            if (_Slots[i] == slot)
            {
                return i;
            }
        }
        return -1;

    }

    private int GetAllowableCount(HeroBeltType type)
    {
        // Builds the parameter name as type plus "PocketCapacity" and reads the base value by
        // reflection from the HeroConfig field named type plus "PocketCount". An unknown name
        // makes Enum.Parse throw, and a missing field makes GetField return null, which then fails
        // on GetValue.
        return (int)_Owner.GetParameterValue((ParameterType)Enum.Parse(typeof(ParameterType), type + "PocketCapacity"),
            (float)_Owner.HeroConfig.GetType().GetField(type + "PocketCount").GetValue(_Owner.HeroConfig));

    }

    private InventorySlot PutItems(string id, int amount)
    {
        amount = 1;
        UsableSlot usableSlot;
        // The first pass adds to an existing stack of the same item name before any empty slot is
        // used.
        for (int i = 0; i < _Slots.Length; i++)
        {
            usableSlot = _Slots[i];
            if (!usableSlot.IsEmpty && usableSlot.Item.Name == id)
            {
                usableSlot.Amount += amount;
                return usableSlot;
            }
        }
        {
            for (int i = 0; i < _Slots.Length; i++)
            {
                usableSlot = _Slots[i];
                // Assigning Item already sets Amount to 1 through the slot's setter, so the
                // following Amount assignment fires OnUpdated again only when amount differs from
                // 1.
                if (usableSlot.IsEmpty)
                {
                    Item item = GenerateItem(id);
                    usableSlot.Item = item;
                    usableSlot.Amount = amount;
                    return usableSlot;
                }
            }
        }

       
        return null;
    }

    /// <summary>
    /// For a non-stackable item the result is 1 if anything is available, else 0. Otherwise the
    /// target is clamped to the range 0 to available, so a target of 5 with 3 available gives 3.
    /// </summary>
    private int _GetAvailableAmount(int targetAmount, int availableAmount, bool stackable)
    {
        if (!stackable)
            return availableAmount > 0 ? 1 : 0;
        return Mathf.Clamp(targetAmount, 0, availableAmount);
    }

    /// <summary>
    /// Creates the item by reflection through a constructor taking the item name and the owner.
    /// When the type cannot be resolved, it logs an error and returns null.
    /// </summary>
    private Item GenerateItem(string name)
    {
        System.Type t = System.Type.GetType(typeof(Item).Name);
        if (t == null)
        {
            Debug.LogError("Item not implemented: " + name);
            return null;
        }
        object[] args = new object[2] {name,_Owner};
        return System.Activator.CreateInstance(t, args) as Item;
    }
}
