/*
 * Base for every inventory item. Its config is looked up by name in DataBase.ItemConfigs, the
 * owning unit is remembered, and subclasses override Remove to undo whatever they applied to that
 * unit.
 */
using UnityEngine;

/// <summary>
/// use ItemHelper.CreateItem to create instance
/// </summary>
public class Item : IDObject
{
    public Item(string name, Unit unit)
    {
        // The name must be a key in DataBase.ItemConfigs, and Name is read back from the config
        // rather than from this argument.
        _Config = DataBase.ItemConfigs[name];
        _Unit = unit;
    }

    public string Name
    {
        get
        {
            return _Config.Name;
        }
    }

    public ItemConfig Config
    {
        get
        {
            return _Config;
        }
    }

    public Unit Unit
    {
        get
        {
            return _Unit;
        }
    }

    /// <summary>
    /// The base version only logs an error, so each subclass placed in a slot needs its own
    /// override, even an empty one.
    /// </summary>
    public virtual void Remove()
    {
        Debug.LogError(Name + " Remove not implemented!");
    }

    protected ItemConfig _Config;
    protected Unit _Unit;
}
