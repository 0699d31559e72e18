/*
 * Sorts the garment, grenade and aid kit arrays in place before saving ItemConfigs.
 */
using System;
using UnityEngine;

public class ItemConfigsEditable : BaseEditable<ItemConfigs>
{
    public override string Save()
    {
        Array.Sort(Configs.Garment);
        Array.Sort(Configs.Grenades);
        Array.Sort(Configs.AidKits);
        return base.Save();
    }
}
