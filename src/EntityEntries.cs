/*
 * Tracks per-entity records held in lists and matched by entity reference. The base entry holds
 * the entity, the visibility entry adds a flag, and the audibility entry adds a repeating timer
 * driven by a counter. EntityEntries<T> adds lookups by entity on top of a plain List<T>, each
 * acting on the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BaseEntityEntry
{
    public Entity Entity;

    protected BaseEntityEntry(Entity entity)
    {
        Entity = entity;
    }
}

[Serializable]
public class AudibilityEntityEntry : BaseEntityEntry
{
    public const float BaseTime = 1.0f;

    public int Count;
    public float Timer;

    public AudibilityEntityEntry(Entity entity)
        : base(entity)
    {
        Count = 1;
        Timer = 0.0f;
    }

    /// <summary>
    /// Counts Timer down, clamped at zero; on reaching zero it rearms to BaseTime / Count and
    /// returns true. Timer starts at 0, so the first call fires; with Count 4 it then fires every
    /// 0.25 s, so a larger Count fires more often. With Count 0 the float division gives infinity
    /// and it does not fire again.
    /// </summary>
    public bool Update(float deltaTime)
    {
        Timer = Mathf.Max(Timer - deltaTime, 0.0f);

        if (Timer == 0.0f)
        {
            Timer = BaseTime / Count;
            return true;
        }

        return false;
    }
}

[Serializable]
public class VisibilityEntityEntry : BaseEntityEntry
{
    public bool Visible;

    public VisibilityEntityEntry(Entity entity)
        : base(entity)
    {
    }
}

public class EntityEntries<T> : List<T> where T : BaseEntityEntry
{
    public bool Contains(Entity entity)
    {
        // Scans from the end; for a yes/no answer the direction does not matter.
        for (int i = Count - 1; i >= 0; i--)
        {
            if (this[i].Entity == entity)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the removed entry; when nothing matches it returns null and removes nothing.
    /// </summary>
    public T Remove(Entity entity)
    {
        // Removes only the first match, so a second entry for the same entity stays in the list.
        var length = Count;
        var entry = default(T);

        for (int i = 0; i < length; i++)
        {
            if (this[i].Entity == entity)
            {
                entry = this[i];
                RemoveAt(i);
                break;
            }
        }

        return entry;
    }

    public T GetEntry(Entity entity)
    {
        for (int i = 0; i < Count; i++)
        {
            if (this[i].Entity == entity)
            {
                return this[i];
            }
        }

        return null;
    }
}

public class VisibilityEntityEntries : EntityEntries<VisibilityEntityEntry>
{
}

public class AudibilityEntityEntries : EntityEntries<AudibilityEntityEntry>
{
}
