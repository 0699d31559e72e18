/*
 * Describes one item the battle shop can sell: its name, random amount range, price, and whether
 * its stock is unlimited. Initialize checks only that Name is set. ResolveReferences then links
 * the item to its entries in DataBase.ItemConfigs and DataBase.HeroItemConfigs, which the
 * ItemConfig and HeroItemConfig properties return and which stay null until it has run.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItemConfig : IDatabaseConfig, IComparable<ShopItemConfig>
{
    public string Name;
    public int AmountMin = 1;
    public int AmountMax = 1;
    public int Price;
    public bool Unlimited;
    private ItemConfig _ItemConfig;
    private HeroItemConfig _HeroItemConfig;

    /// <summary>
    /// Orders items by Name using ConfigHelper's alphanumeric comparison.
    /// </summary>
    public int CompareTo(ShopItemConfig cfg)
    {
        return ConfigHelper.AlphanumericComparison(Name, cfg.Name);
    }

    public bool Initialize(ref string message)
    {
        if (string.IsNullOrEmpty(Name))
        {
            message += "Invalid empty Name!\n";
            return false;
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        _ItemConfig = DataBase.ItemConfigs[Name];
        // A null lookup result counts as missing, and HeroItemConfigs is not checked in that case.
        if (_ItemConfig == null)
        {
            message += "Item [" + Name + "] not found in DataBase.ItemConfigs\n";
            return false;
        }

        _HeroItemConfig = DataBase.HeroItemConfigs[Name];
        if (_HeroItemConfig == null)
        {
            message += "Item [" + Name + "] not found in DataBase.HeroItemConfigs\n";
            return false;
        }
        return true;
    }

    public ItemConfig ItemConfig {
        get { return _ItemConfig; }
    }
    public HeroItemConfig HeroItemConfig
    {
        get { return _HeroItemConfig; }
    }
}
