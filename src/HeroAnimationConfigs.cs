/*
 * Animation settings for every hero, looked up by hero type through an indexer. Its database hooks
 * perform no checks and always succeed.
 */
using System;
using UnityEngine;

[Serializable]
public class HeroAnimationConfigs : IDatabaseConfig
{
    public HeroAnimationConfig[] Configs;

    /// <summary>
    /// Returns the first matching entry. A missing hero logs an error and returns null.
    /// </summary>
    public HeroAnimationConfig this[HeroType hero]
    {
        get
        {
            for (int i = 0; i < Configs.Length; i++)
            {
                if (Configs[i].HeroType == hero)
                {
                    return Configs[i];
                }
            }

            Debug.LogError("HeroAnimationConfig for " + hero + " not found!");
            return null;
        }
    }

    public bool Initialize(ref string message)
    {
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
