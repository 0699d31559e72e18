/*
 * Sorts both the PVE and PVP shop config arrays in place before saving ShopBattleConfigs.
 */
using System;
using UnityEngine;

public class ShopBattleConfigEditable : BaseEditable<ShopBattleConfigs>
{
    public override string Save()
    {
        Array.Sort(Configs.PVE.Configs);
        Array.Sort(Configs.PVP.Configs);
        return base.Save();
    }
}
