/*
 * Describes one in-app purchase: store IDs for Android and iOS, its price, coin amounts and flags.
 * Initialize checks that both store IDs are set.
 */
using System;

[Serializable]
public class InAppConfig : IDatabaseConfig
{
    public string AndroidID;
    public string IosID;
    public int Price;
    public int MCoins;
    public int BonusCoins;
    public bool NoAds;
    public bool BestValue;

    public int TotalMCoins
    {
        // Example: MCoins 500 and BonusCoins 100 give 600.
        get { return MCoins + BonusCoins; }
    }

    /// <summary>
    /// The product ID is always the Android ID; IosID is never returned here.
    /// </summary>
    public string GetProductID() { return AndroidID; }

    public bool Initialize(ref string message)
    {
        if (string.IsNullOrEmpty(AndroidID))
        {
            message += "InAppConfig | Initialize AndroidID couldn't be empty!";
        }
        if (string.IsNullOrEmpty(IosID))
        {
            message += "InAppConfig | Initialize IosID couldn't be empty!";
        }
        // Success is judged on the whole message, so any text already in it on entry makes this
        // return false even when both IDs are set.
        return string.IsNullOrEmpty(message);
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
