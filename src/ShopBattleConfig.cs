/*
 * Builds the in-battle shop offer. Configs lists the items that can be sold, and Generator sets
 * how many of each slot type to offer and which hero levels qualify. Initialize checks for unique
 * names and a valid generator, ResolveReferences links each item to its item and hero-item data,
 * and GenerateShop picks a level-fitting set per slot type and sorts it. ResolveReferences has to
 * run before GenerateShop, because grouping by slot type reads each item's HeroItemConfig.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class ShopBattleConfig : IDatabaseConfig {
    public bool AutoSelling;
    public float SellCoef;
    public ShopItemConfig[] Configs;
    public ShopGeneratorConfig Generator;

    /// <summary>
    /// A linear search by Name that returns the first match. It logs and returns null when none
    /// exists.
    /// </summary>
    public ShopItemConfig Get(string itemID) {
        for (int i = 0; i < Configs.Length; i++)
        {
            if (Configs[i].Name == itemID)
            {
                return Configs[i];
            }
        }
        Debug.LogError("ShopItemConfig not found: " + itemID);
        return null;
    }

    public bool Initialize(ref string message)
    {
        // The dictionary only detects duplicate names.
        Dictionary<string, ShopItemConfig> nameDict = new Dictionary<string, ShopItemConfig>();
        for (int i = 0; i < Configs.Length; i++)
        {
            // Stops at the first duplicate or invalid item, so later entries go unchecked.
            if (nameDict.ContainsKey(Configs[i].Name))
            {
                message += "Duplicate name " + Configs[i].Name + " (replaced)!\n";
                return false;
            }
            if (!Configs[i].Initialize(ref message))
            {
                return false;
            }
            nameDict.Add(Configs[i].Name, Configs[i]);
        }

        if (!Generator.Initialize(ref message))
        {
            message += "Shop generator initialization failed!\n";
            return false;
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        for (int i = 0; i < Configs.Length; i++)
        {
            // Stops at the first item whose references cannot be found.
            if (!Configs[i].ResolveReferences(ref message))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns at most count items. It also returns fewer when the restrictions ask for less or a
    /// slot type runs out. A count of zero or less gives an empty array.
    /// </summary>
    public ShopItem[] GenerateShop(int count, int level) {
        if (count <= 0)
        {
            return new ShopItem[0];
        }

        List<ShopItemConfig> eligibleList = new List<ShopItemConfig>();
        List<ShopItemConfig> passedList = new List<ShopItemConfig>();

        for (int i = 0; i < Configs.Length; i++)
        {
            ShopItemConfig itemConfig = Configs[i];
            HeroItemConfig heroItemConfig = DataBase.HeroItemConfigs[itemConfig.Name];
            // Items whose RequiredLevel lies between level minus LevelShiftMin and level plus
            // LevelShiftMax are eligible, items below that window go to the passed pool, and items
            // above it are left out. Example: level 10 with shifts of 2 and 2 makes levels 8 to 12
            // eligible, puts 7 and lower in the passed pool, and leaves 13 and higher unused.
            if (level - Generator.LevelShiftMin <= heroItemConfig.RequiredLevel &&
                heroItemConfig.RequiredLevel <= Generator.LevelShiftMax + level)
            {
                eligibleList.Add(itemConfig);
            }
            else if (level - Generator.LevelShiftMin > heroItemConfig.RequiredLevel)
            {
                passedList.Add(itemConfig);
            }
        }

        List<ShopItem> itemsList = new List<ShopItem>();
        Dictionary<SlotType, List<ShopItemConfig>> eligibleDict = CreateDictByType(eligibleList);
        Dictionary<SlotType, List<ShopItemConfig>> passedDict = CreateDictByType(passedList);

        for (int i = 0; i < Generator.Restrictions.Length; i++)
        {
            ShopGeneratorItemConfig gen = Generator.Restrictions[i];
            SlotType slotType = gen.SlotType;
            int slotCount = gen.Count;

            // A slot type with no item in either pool is skipped with an error and contributes
            // none of its quota.
            if (!eligibleDict.ContainsKey(slotType) && !passedDict.ContainsKey(slotType))
            {
                Debug.LogError("ShopBattleGenerator items " + slotType + " not available!");
                continue;
            }

            while (slotCount > 0)
            {
                Dictionary<SlotType, List<ShopItemConfig>> fromDict;

                // Eligible items are used first; passed items only fill the part of a quota that
                // the eligible pool cannot meet.
                if (eligibleDict.ContainsKey(slotType) && eligibleDict[slotType].Count > 0)
                {
                    fromDict = eligibleDict;
                }
                else if (passedDict.ContainsKey(slotType) && passedDict[slotType].Count > 0)
                {
                    fromDict = passedDict;
                }
                else
                {
                    // end this slot count cycle
                    Debug.LogError("ShopBattleGenerator items " + slotType + " not enough in count = " + gen.Count + "!");
                    break;
                }

                // Taking the front item and then removing it means no item is offered twice. The
                // order within each pool comes from CreateDictByType.
                ShopItemConfig cfg = fromDict[slotType][0];
                ShopItem si = new ShopItem();
                si.ItemName = cfg.Name;
                // Limited items get a random amount; for example, AmountMin 2 and AmountMax 5 give
                // 2 to 5 inclusive. Unlimited items keep ShopItem's default amounts of 1.
                if (!cfg.Unlimited)
                {
                    // Unity's integer Random.Range excludes its upper bound.
                    si.StartAmount = si.Amount = Random.Range(cfg.AmountMin, cfg.AmountMax + 1);
                }
                itemsList.Add(si);
                fromDict[slotType].RemoveAt(0);
                slotCount--;
                count--;
                // Stops once the total is used up while quota remains or restrictions are still to
                // come; they are dropped.
                if (count <= 0 && (slotCount != 0 || i + 1 < Generator.Restrictions.Length))
                {
                    Debug.LogError("Total amount of items more than possible!");
                    return Sort(itemsList.ToArray(), level);
                }
            }
        }


        return Sort(itemsList.ToArray(), level);
    }

    /// <summary>
    /// Groups items by their hero-item slot type after passing the list through
    /// CommonUtils.Shuffle. Each group keeps the order the list has after that call, and every
    /// item's HeroItemConfig must already be resolved.
    /// </summary>
    static Dictionary<SlotType, List<ShopItemConfig>> CreateDictByType(List<ShopItemConfig> cfgList) {
        ShopItemConfig cfg;
        SlotType t;
        Dictionary<SlotType, List<ShopItemConfig>> cfgDict = new Dictionary<SlotType, List<ShopItemConfig>>();
        CommonUtils.Shuffle<ShopItemConfig>(cfgList);
        for (int i = 0; i < cfgList.Count; i++)
        {
            cfg = cfgList[i];
            t = cfg.HeroItemConfig.SlotType;
            if (!cfgDict.ContainsKey(t))
            {
                cfgDict.Add(t, new List<ShopItemConfig>());
            }
            cfgDict[t].Add(cfg);
        }
        return cfgDict;
    }

    /// <summary>
    /// A bubble sort in place: it makes items.Length passes, each swapping neighbours when
    /// ShopCompare on the first reports a positive result against the second. Equal items therefore
    /// keep their order, and the same array is returned.
    /// </summary>
    private ShopItem[] Sort(ShopItem[] items, int heroLevel)
    {
        for (int cycle = 0; cycle < items.Length; cycle++)
        {
            for (int i = 0; i < items.Length - 1; i++)
            {
                // Config comes from each ShopItem's name lookup, so every item must have a
                // resolved Config here.
                HeroItemConfig cfg1 = DataBase.HeroItemConfigs[items[i].Config.Name];
                HeroItemConfig cfg2 = DataBase.HeroItemConfigs[items[i + 1].Config.Name];

                if (cfg1.ShopCompare(cfg2, items[i].Config, items[i + 1].Config, heroLevel) > 0)
                {
                    ShopItem tmp = items[i + 1];
                    items[i + 1] = items[i];
                    items[i] = tmp;
                }
            }
        }
        return items;
    }
}
