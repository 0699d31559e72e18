/*
 * One item instance in the battle shop. It tracks the current and starting amounts and notifies
 * listeners through OnUpdated when they change. Setting ItemName looks up the matching
 * ShopItemConfig through DataBase.ShopBattleConfig, and that config decides how amount changes are
 * handled.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class ShopItem
{
    /// <summary>
    /// Excluded from XML serialization, so listeners are not written out.
    /// </summary>
    [XmlIgnore]
    public Action<ShopItem> OnUpdated;
    private string _ItemName;
    private ShopItemConfig _Config;
    private int _Amount = 1;
    private int _StartAmount = 1;

    public int Amount
    {
        get { return _Amount; }
        set {
            // Before a config is set, the value is stored without a notification.
            if (_Config == null)
            {
                _Amount = value;
                return;
            }

            // For unlimited items, setting the same amount again raises no notification.
            if (_Config.Unlimited && _Amount == value)
            {
                return;
            }

            _Amount = value;
            // A negative amount is still stored and announced; it is only logged.
            if (_Amount < 0)
    	    {
		        Debug.LogError(_ItemName + " amount: " + _Amount);
    	    }
            
            if (OnUpdated != null)
            {
                OnUpdated(this);
            }
        }
    }

    public int StartAmount
    {
        get { return _StartAmount; }
        set { 
            _StartAmount = value;
            if (OnUpdated != null)
            {
                OnUpdated(this);
            }
        }
    }

    public string ItemName
    {
        get { return _ItemName; }
        set {
            _ItemName = value;
            // Get logs and yields null for an unknown name, which then makes later Amount sets
            // store silently.
            _Config = DataBase.ShopBattleConfig.Get(_ItemName);

            if (OnUpdated != null)
            {
                OnUpdated(this);
            }
        }
    }

    public ShopItemConfig Config {
        get { return _Config; }
    }

    public bool IsEmpty
    {
        get {
            // Unlimited items never count as empty. Config must be set before this is read.
            return _Amount == 0 && !_Config.Unlimited;
        }
    }

    public ShopItem Clone() {
        // Sets the backing fields directly, so no lookup or OnUpdated call happens, and the clone
        // starts with no listeners.
        return new ShopItem()
       {
           _ItemName = this._ItemName,
           _Config = this._Config,
           _Amount = this._Amount,
           _StartAmount = this._StartAmount
       };
    }
}
