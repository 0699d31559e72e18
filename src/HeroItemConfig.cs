/*
 * Serializable item definition that derives its slot and inventory category from its item type
 * through ItemHelper. It offers two orderings: one by name, and a shop ordering by type rank,
 * usability at a given hero level, price and required level.
 */
using System;

using UnityEngine;

[Serializable]
public class HeroItemConfig : IComparable
{
    /// <summary>
    /// Shop rank for each item type, indexed by the enum's integer value; lower entries sort
    /// earlier, and the array holds 14 entries.
    /// </summary>
    private int[] ItemTypeSort = new int[] { 1, 2, 3, 5, 6, 7, 9, 8, 10, 12, 11, 13, 14, 4 };

    public string Name;
    public int RequiredLevel;
    public HeroType[] RequiredHero;
    public ItemType ItemType;
    public bool Stackable;
    public RequiredSkillConfig[] RequiredSkills;

    public SlotType SlotType
    {
        get {
            return ItemHelper.GetSlotType(ItemType);
        }
    }
    
    public InventoryType InventoryType
    {
        get {
            return ItemHelper.GetInventoryType(ItemType);
        }
    }

    public int CompareTo(object obj)
    {
        HeroItemConfig other = obj as HeroItemConfig;
        if(other == this)
            return 0;
        int t1, t2;
        // Names that parse as integers sort numerically and ahead of all other names, so "2"
        // precedes "10" (2-10 = -8); other names fall back to culture-sensitive string comparison.
        bool b1 = int.TryParse(Name, out t1);
        bool b2 = int.TryParse(other.Name, out t2);

        if(b1 && b2)
            return t1-t2;

        if(b1 && !b2)
            return -1;

        if(!b1 && b2)
            return 1;

        return string.Compare(Name, other.Name);
    }

    public int ShopCompare(HeroItemConfig other, ShopItemConfig thisSic, ShopItemConfig otherSic, int heroLevel)
    {
        if(this.ItemType != other.ItemType)
            return ItemTypeSort[(int)this.ItemType]-ItemTypeSort[(int)other.ItemType];
        
        // With heroLevel 5, an item requiring level 7 sorts after one requiring 3, so within a
        // type the items the hero can already use come first.
        if(other.RequiredLevel <= heroLevel && RequiredLevel > heroLevel)
            return 1;
        
        if(other.RequiredLevel > heroLevel && RequiredLevel <= heroLevel)
            return -1;
        
        if(thisSic.Price != otherSic.Price)
            return thisSic.Price-otherSic.Price;
        
        if(RequiredLevel < other.RequiredLevel)
            return -1;
        
        if(RequiredLevel > other.RequiredLevel)
            return 1;
        
        if(RequiredLevel < other.RequiredLevel)
            return -1;
        
        return 0;
    }
}
