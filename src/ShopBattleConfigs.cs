/*
 * Holds separate battle shop configs for PVE and PVP and validates them in that order. Both
 * Initialize and ResolveReferences stop at the first failing shop, so a PVE failure leaves PVP
 * unchecked.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopBattleConfigs : IDatabaseConfig {
    public ShopBattleConfig PVE;
    public ShopBattleConfig PVP;


    public bool Initialize(ref string message)
    {
        if (!PVE.Initialize(ref message))
        {
            message += "Shop PVE initialization failed!\n";
            return false;
        }

        if (!PVP.Initialize(ref message))
        {
            message += "Shop PVP initialization failed!\n";
            return false;
        }

        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        if (!PVE.ResolveReferences(ref message))
        {
            return false;
        }

        if (!PVP.ResolveReferences(ref message))
        {
            return false;
        }

        return true;
    }

}
