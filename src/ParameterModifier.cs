/*
 * Computes one numeric parameter of an entity from a base value and from modifiers added by
 * separate owners. Modifiers sit in four lists by ParameterModifierType. Each stackable list is
 * summed into a reserved first entry of the matching non-stackable list, which then keeps only its
 * strongest bonus and penalty. The absolute chain yields an offset _B, the relative chain a factor
 * _A, and the value is clamp(_A × base + _B, min, max). Each change recomputes only the chain it
 * touched and raises ValueChangedEvent when the result differs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParameterModifier
{
    // ====================================================================================== //

    public Action<Entity, ParameterType, float, float> ValueChangedEvent;

    // ====================================================================================== //

    private float _BaseValue;
    private float _MinValue;
    private float _MaxValue;
    /// <summary>
    /// Counts entries that have an owner across all lists; the two reserved null-owner entries are
    /// not included.
    /// </summary>
    private int _ModificatorCount;

    // ====================================================================================== //

    public Action<ParameterType> ClearEvent;

    // ====================================================================================== //

    private float _Value;

    /// <summary>
    /// Multiplier from the relative chain, 1 when no relative modifier applies.
    /// </summary>
    private float _A;
    /// <summary>
    /// Offset from the absolute chain, 0 when no absolute modifier applies.
    /// </summary>
    private float _B;

    // ====================================================================================== //

    private ParameterModifier.EntryList[] _Entries;

    private Entity _Owner;
    private ParameterType _Type;

    // ====================================================================================== //

    public ParameterModifier(Entity owner, ParameterType type, float baseValue, float minValue, float maxValue)
    {
        _Owner = owner;
        _Type = type;

        _BaseValue = baseValue;
        _MinValue = minValue;
        _MaxValue = maxValue;

        // Starts at the clamped base value, matching A = 1 and B = 0.
        _Value = Mathf.Clamp(_BaseValue, _MinValue, _MaxValue);

        _A = 1.0f;
        _B = 0.0f;

        // One list per ParameterModifierType, indexed by its integer value, so every modifier type
        // used must have a value below 4.
        _Entries = new ParameterModifier.EntryList[4];

        for (int i = 0; i < _Entries.Length; i++)
        {
            _Entries[i] = new ParameterModifier.EntryList();
        }

        // Reserved entry at index 0 with no owner; it receives the sum of the absolute stackable
        // list. Its null owner keeps Clear from removing it, and Add refuses null owners, so no
        // caller can match it.
        var list = GetList(ParameterModifierType.AbsoluteNonstackable);
        list.Add(new ParameterModifier.Entry(null, 0f));

        // The reserved relative entry starts at 1, the neutral factor, and later holds the
        // combined relative stackable factor.
        list = GetList(ParameterModifierType.RelativeNonstackable);
        list.Add(new ParameterModifier.Entry(null, 1f));
    }

    // ====================================================================================== //

    public float BaseValue
    {
        get { return _BaseValue; }
    }

    // ====================================================================================== //

    public float Update(float baseValue)
    {
        // Recomputes only when the base actually changes; either way the current value is
        // returned.
        if (_BaseValue != baseValue)
        {
            _BaseValue = baseValue;
            Update();
        }
        return _Value;
    }

    // ====================================================================================== //

    public float Value
    {
        get { return _Value; }
    }

    // ====================================================================================== //

    public int ModificatorCount
    {
        get
        {
            return _ModificatorCount;
        }
    }

    // ====================================================================================== //

    public void RequestClear()
    {
        // With no owned modifiers there is nothing to clear and ClearEvent is not raised.
        if (_ModificatorCount == 0)
        {
            return;
        }

        // Listeners get the chance to remove their own modifiers through Remove first; whatever
        // they leave behind is logged and then dropped by Clear.
        if (ClearEvent != null)
        {
            ClearEvent.Invoke(_Type);
        }

        if (_ModificatorCount != 0)
        {
            Debug.LogError(_Owner.name + " | " + _Type + ":" + _ModificatorCount);
        }

        Clear();
    }

    // ====================================================================================== //

    public void Client_SetValue(float value)
    {
        // Sets the value directly without touching the lists, so the next recomputation from
        // modifiers or base replaces it. ValueChangedEvent fires only on an actual change, passing
        // the old value before the new one.
        if (_Value != value)
        {
            var oldValue = _Value;
            _Value = value;
            if (ValueChangedEvent != null)
            {
                ValueChangedEvent(_Owner, _Type, oldValue, _Value);
            }
        }
    }

    // ====================================================================================== //

    public void Add(IObject owner, ParameterModifierType modifierType, float value)
    {
        if (owner == null)
        {
            Debug.LogError("Owner cannot be null for " + modifierType);
            return;
        }

        var entryList = GetList(modifierType);

        var index = Search(entryList, owner);
        // A duplicate owner is logged but still appended, so that owner then has two entries and
        // Search, Modify and Remove act on the first.
        if (index != -1)
        {
            Debug.LogError("Parameter already added.");
        }

        entryList.Add(new ParameterModifier.Entry(owner, value));
        _ModificatorCount++;

        Update(modifierType);
    }

    // ====================================================================================== //

    public void Modify(IObject owner, ParameterModifierType modifierType, float value)
    {
        if (owner == null)
        {
            Debug.LogError("Owner cannot be null for " + modifierType);
            return;
        }

        var entryList = GetList(modifierType);

        var index = Search(entryList, owner);
        if (index == -1)
        {
            Debug.LogError("Parameter " + _Type + " not found.");
            return;
        }

        // An equal value skips the recomputation and the change event.
        if (entryList[index].Value != value)
        {
            entryList[index].Value = value;
            Update(modifierType);
        }
    }

    // ====================================================================================== //

    public void Remove(IObject owner, ParameterModifierType modifierType)
    {
        if (owner == null)
        {
            Debug.LogError("Owner cannot be null for " + modifierType);
            return;
        }

        var entryList = GetList(modifierType);

        var index = Search(entryList, owner);
        if (index != -1)
        {
            entryList.RemoveAt(index);
            _ModificatorCount--;
            Update(modifierType);
        }
        else
        {
            // The log names the missing owner by its Name when it is a Behavior or an Item, and
            // otherwise by ToString.
            if (owner is Rpg.Behavior.Behavior)
            {
                Debug.LogError(_Owner.InternalName + " " + _Owner.NetView.viewID + " Object not found: " + (owner as Rpg.Behavior.Behavior).Name + " parameter " + _Type);
            }
            else if (owner is Item)
            {
                Debug.LogError(_Owner.InternalName + " " + _Owner.NetView.viewID+ " Object not found: " + (owner as Item).Name + " parameter " + _Type);
            }
            else
            {
                Debug.LogError(_Owner.InternalName + " " + _Owner.NetView.viewID + " Object not found: " + owner.ToString() + " parameter " + _Type);
            }
        }
    }

    // ====================================================================================== //

    private void Clear()
    {
        for (int i = 0; i < _Entries.Length; i++)
        {
            var list = _Entries[i];

            for (int j = list.Count - 1; j >= 0; j--)
            {
                var entry = list[j];
                // Only owned entries are removed; the reserved null-owner entries survive until
                // the updates below overwrite them.
                if (entry.Owner != null)
                {
                    list.RemoveAt(j);
                }
            }
        }

        _ModificatorCount = 0;
        // Recomputing the stackable chains rewrites the reserved entries, setting the absolute sum
        // to 0 and the relative factor to 1. Each then cascades into its non-stackable list and
        // the final value.
        Update(ParameterModifierType.AbsoluteStackable);
        Update(ParameterModifierType.RelativeStackable);
    }

    // ====================================================================================== //

    private void Update(ParameterModifierType modifierType)
    {
        var entryList = GetList(modifierType);

        switch (modifierType)
        {
            case ParameterModifierType.AbsoluteStackable:
            {
                // Example: stackable entries 2 and 3 give 5, stored in the reserved absolute
                // entry, which then competes in the non-stackable step.
                var sum = 0f;
                for (int i = 0; i < entryList.Count; i++)
                {
                    sum += entryList[i].Value;
                }

                var absNonList = GetList(ParameterModifierType.AbsoluteNonstackable);
                absNonList[0].Value = sum;

                Update(ParameterModifierType.AbsoluteNonstackable);
            }
                break;

            case ParameterModifierType.AbsoluteNonstackable:
            {
                // Only the single largest positive value and the single most negative value count,
                // each measured against 0. Example: reserved 5 plus entries 4 and −1 give max 5
                // and min −1, so B = 4; positive entries 4 and 6 alone give B = 6.
                var hasPenalty = false;
                var minAbs = 0f;

                var hasBonus = false;
                var maxAbs = 0f;

                for (int i = 0; i < entryList.Count; i++)
                {
                    var val = entryList[i].Value;

                    if (minAbs > val)
                    {
                        minAbs = val;
                        hasPenalty = true;
                    }

                    if (maxAbs < val)
                    {
                        maxAbs = val;
                        hasBonus = true;
                    }
                }

                if (hasBonus && hasPenalty)
                {
                    _B = minAbs + maxAbs;
                }
                else if (hasBonus)
                {
                    _B = maxAbs;
                }
                else if (hasPenalty)
                {
                    _B = minAbs;
                }
                else
                {
                    _B = 0f;
                }

                Update();

            }
                break;

            case ParameterModifierType.RelativeStackable:
            {
                var sum = 0f;
                for (int i = 0; i < entryList.Count; i++)
                {
                    sum += entryList[i].Value;
                }

                var relNonList = GetList(ParameterModifierType.RelativeNonstackable);
                // The excess over 1 of each relative stackable value is added up: entries 1.2 and
                // 1.1 give 2.3 − 2 + 1 = 1.3. An empty list gives 0 − 0 + 1 = 1, the neutral
                // factor.
                relNonList[0].Value = sum - entryList.Count + 1;
                Update(ParameterModifierType.RelativeNonstackable);
            }
                break;

            case ParameterModifierType.RelativeNonstackable:
            {
                // Values are measured against 1, and only the largest above it and the smallest
                // below it count. Example: reserved 1.3 plus entries 1.5 and 0.8 give max 1.5 and
                // min 0.8, so A is their mean, 1.15; with 1.5 alone A would be 1.5.
                var hasPenalty = false;
                var minRel = 1f;

                var hasBonus = false;
                var maxRel = 1f;

                for (int i = 0; i < entryList.Count; i++)
                {
                    var val = entryList[i].Value;

                    if (val > maxRel)
                    {
                        maxRel = val;
                        hasBonus = true;
                    }

                    if (val < minRel)
                    {
                        minRel = val;
                        hasPenalty = true;
                    }
                }

                if (hasBonus && hasPenalty)
                {
                    _A = 0.5f * (minRel + maxRel);
                }
                else if (hasBonus)
                {
                    _A = maxRel;
                }
                else if (hasPenalty)
                {
                    _A = minRel;
                }
                else
                {
                    _A = 1f;
                }

                Update();
            }
                break;
        }
    }

    // ====================================================================================== //

    private void Update()
    {
        // Example: base 10 with A 1.15 and B 4 gives 15.5, which is then clamped to the configured
        // range.
        var value = Mathf.Clamp(_A * _BaseValue + _B, _MinValue, _MaxValue);
        Client_SetValue(value);
    }

    // ====================================================================================== //

    private int Search(ParameterModifier.EntryList list, IObject obj)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Compares owners by reference and returns the first match, or −1 when there is none.
            if (list[i].Owner == obj)
            {
                return i;
            }
        }
        return -1;
    }

    // ====================================================================================== //

    private EntryList GetList(ParameterModifierType modifierType)
    {
        return _Entries[(int)modifierType];
    }

    // ====================================================================================== //

    public override string ToString()
    {
        // Debug dump listing each list's entries, reserved ones included, followed by the value
        // and its limits.
        var str = "Parameter Modifier: " + _Type + "; BaseValue: " + _BaseValue + " A: " + _A + " B: " + _B + "\n";
        for (int i = 0; i < _Entries.Length; i++)
        {
            str += (ParameterModifierType)i + " ";
            for (int j = 0; j < _Entries[i].Count; j++)
            {
                str += _Entries[i][j] + ", ";
            }
            str += "\n";
        }

        str += "Value:  " + Value + "\n";
        str += "MinValue:  " + _MinValue + "\n";
        str += "MaxValue:  " + _MaxValue + "\n";

        return str;
    }

    // ====================================================================================== //

    private class Entry
    {
        private IObject _Owner;
        private float _Value;

        /// <summary>
        /// The owner is fixed at construction while Value stays writable, which Modify and the
        /// reserved-entry updates rely on.
        /// </summary>
        public Entry(IObject owner, float value)
        {
            _Owner = owner;
            _Value = value;
        }

        public IObject Owner
        {
            get { return _Owner; }
        }

        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public override string ToString()
        {
            return Value.ToString("f2");
        }
    }

    // ====================================================================================== //

    private class EntryList : List<Entry> { }

    // ====================================================================================== //
}
