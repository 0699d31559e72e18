/*
 * Keeps one slot per SlotType value below Count, indexed directly by the enum, and forwards each
 * slot's update to OnSlotUpdated along with its type. Adding an item goes by config name: the
 * config's SlotType picks the slot, and the config's inventory type decides whether an occupied
 * slot rejects the item or grows its stack. HasSpace performs the same occupancy and capacity
 * check without changing anything.
 */
using UnityEngine;
using System;

public class Inventory : ISlotCollection
{
    private InventorySlot[] _Slots;
    private Unit _Owner;

    public Action<SlotType, InventorySlot> OnSlotUpdated;

    public Inventory(Unit unit)
    {
        _Owner = unit;
        // The array length and the enum cast in the indexer rely on SlotType values running from 0
        // up to Count.
        _Slots = new InventorySlot[(int)SlotType.Count];
        for (int i = 0; i < (int)SlotType.Count; i++)
        {
            _Slots[i] = ItemHelper.CreateItemSlot(unit, (SlotType)i);
            _Slots[i].OnUpdated += _OnSlotUpdated;
        }
    }

    private void _OnSlotUpdated(InventorySlot slot)
    {
        if (OnSlotUpdated != null)
        {
            OnSlotUpdated(slot.Type, slot);
        }
    }

    public int Lenght
    {
        get
        {
            return _Slots.Length;
        }
    }

    public InventorySlot AddItem(string name)
    {
        HeroItemConfig itemCfg = DataBase.HeroItemConfigs[name];
        InventorySlot slot = this[itemCfg.SlotType];
        // An occupied garment slot always rejects the item. An occupied consumable slot accepts
        // only more of the same item name, up to the slot's allowable count.
        if (!slot.IsEmpty)
        {
            switch (itemCfg.InventoryType)
            {
                case InventoryType.Garment:
                    Debug.LogError(_Owner.InternalName + "::AddItem slot " + itemCfg.SlotType + "is busy!");
                    return null;
                case InventoryType.Consumable:
                    if (slot.Item.Name != name)
                    {
                        Debug.LogError(_Owner.InternalName + "::AddItem slot " + itemCfg.SlotType + "is busy!");
                        return null;
                    }
                    else
                    {
                        if (slot.Amount >= slot.GetAllowableCount())
                        {
                            Debug.LogError(_Owner.InternalName + "::AddItem slot " + itemCfg.SlotType + "is busy!");
                            return null;
                        }
                        else
                        {
                            ++slot.Amount;
                            return slot;
                        }
                    }
            }
        }
        // An empty slot receives a freshly created item, and the slot's Item setter sets Amount to
        // 1.
        slot.Item = ItemHelper.CreateItem(name, slot.Type, _Owner);
        return slot;
    }

    public InventorySlot this[SlotType type]
    {
        get
        {
            return _Slots[(int)type];
        }
    }

    /// <summary>
    /// Matching is by reference. Reset sets Amount to 0, which makes the slot remove and drop the
    /// item.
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

    /// <summary>
    /// Returns true for an empty target slot. For a consumable slot it returns true only when the
    /// stack is below capacity and already holds this item name. Any other occupied slot returns
    /// false.
    /// </summary>
    public bool HasSpace(string id)
    {
        HeroItemConfig itemCfg = DataBase.HeroItemConfigs[id];

        InventorySlot slot = this[itemCfg.SlotType];
        if (slot.IsEmpty)
        {
            return true;
        }
        if (ItemHelper.IsInventoryType(slot.Type, InventoryType.Consumable))
        {
            return (slot.Amount < slot.GetAllowableCount()) && slot.Item.Name == id;
        }
        else
        {
            return false;
        }
    }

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
}
