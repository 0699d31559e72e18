/*
 * Holds one item and its stack count for a unit, raising OnUpdated whenever the item, the count
 * or, for consumable slots, the capacity changes. Setting Amount to zero or below calls Remove on
 * the item and clears it. Setting Item resets Amount to 1 or 0. For consumable slot types,
 * capacity is read from a unit parameter whose base value comes from the unit config, and the
 * constructor subscribes to that parameter's changes so listeners can refresh.
 */
using UnityEngine;
using System;

public class InventorySlot
{
    public Action<InventorySlot> OnUpdated;

    private Unit _Owner;
    private SlotType _Type;
    public int _Amount;
    public Item _Item;

    public InventorySlot(Unit owner, SlotType type)
    {
        _Owner = owner;
        _Type = type;

        SubscribeToMaxCountChange();
    }

    public SlotType Type
    {
        get
        {
            return _Type;
        }
    }

    public int Amount
    {
        get
        {
            return _Amount;
        }
        set
        {
            if (_Amount != value)
            {
                _Amount = value;

                // Emptying the stack calls Remove on the item, undoing any modifiers it applied,
                // and leaves the slot empty.
                if (_Amount <= 0)
                {
                    if (_Item != null)
                        _Item.Remove();
                    _Item = null;
                }

                OnUpdated(this);
            }
        }
    }

    public Item Item
    {
        get
        {
            return _Item;
        }
        set
        {
            // The error is only logged, and assignment goes ahead. Remove is called on the
            // outgoing item only when the slot is being cleared to null.
            if (!IsEmpty && value != null)
                Debug.LogError(_Owner.name + " " + _Owner.NetView.viewID + " Slot " + _Type + " is not emply " + Item.Name + "! Cannot add " + value.Name);

            if (_Item != value)
            {
                if (_Item != null && value == null)
                {
                    _Item.Remove();
                }

                _Item = value; 
                
                if (value != null)
                {
                    _Amount = 1;
                }
                else
                {
                    _Amount = 0;
                }

                OnUpdated(this);
            }
        }
    }

    /// <summary>
    /// Resetting goes through the Amount setter, so the item's Remove runs and OnUpdated fires only
    /// if Amount was not already 0.
    /// </summary>
    public void Reset()
    {
        Amount = 0;
    }

    public bool IsEmpty
    {
        get
        {
            return _Item == null;
        }
    }

    public Unit Owner
    {
        get
        {
            return _Owner;
        }
    }

    /// <summary>
    /// Non-consumable slots hold exactly one item. For consumables the parameter name is the slot
    /// type plus "PocketCapacity", for example "GrenadePocketCapacity" for the Grenade slot. The
    /// base value is read by reflection from the UnitConfig field named slot type plus
    /// "PocketCount", and the result is truncated to int.
    /// </summary>
    public int GetAllowableCount()
    {
        if (!ItemHelper.IsInventoryType(_Type, InventoryType.Consumable))
        {
            return 1;
        }

        return (int)_Owner.GetParameterValue((ParameterType)Enum.Parse(typeof(ParameterType), _Type + "PocketCapacity"),
                   (float)_Owner.UnitConfig.GetType().GetField(_Type + "PocketCount").GetValue(_Owner.UnitConfig));
    }

    public void SubscribeToMaxCountChange()
    {
        if (!ItemHelper.IsInventoryType(_Type, InventoryType.Consumable))
        {
            return;
        }

        // If the unit has no such capacity parameter, no subscription is made, and capacity
        // changes will not raise OnUpdated.
        ParameterModifier pmod = _Owner.GetParameter((ParameterType)Enum.Parse(typeof(ParameterType), _Type + "PocketCapacity"));
        if (pmod != null)
        {
            pmod.ValueChangedEvent += MaxValueChangedHandler;
        }
    }

    private void MaxValueChangedHandler(Entity owner, ParameterType parameterType, float oldValue, float newValue)
    {
        OnUpdated(this);
    }
}
