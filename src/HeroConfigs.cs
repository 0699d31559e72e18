/*
 * Holds one config per hero, looked up by hero type. Initialize rejects duplicate hero types and
 * initializes each hero in order, stopping at the first problem. ResolveReferences likewise stops
 * at the first hero that fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Configs for all heroes.
/// </summary>
[Serializable]
public class HeroConfigs : IDatabaseConfig
{
    /// <summary>
    /// All configurations
    /// </summary>
    public HeroConfig[] Configs;

    /// <summary>
    /// Get the specified hero config.
    /// </summary>
    /// <param name="hero">Hero</param>
    /// <returns>The <see cref="HeroConfig"/>.</returns>
    public HeroConfig Get(HeroType hero)
    {
        // This is a linear scan, and after a successful Initialize at most one entry can match.
        for (int i = 0; i < Configs.Length; i++)
        {
            if (Configs[i].HeroType == hero)
                return Configs[i];
        }

        Debug.LogError("HeroConfig not found " + hero);
        return null;
    }

    #region IDatabaseConfig

    /// <summary>
    /// Initialize component
    /// </summary>
    /// <param name="message">Error message</param>
    /// <returns>Platform success or fail</returns>
    public bool Initialize(ref string message)
    {
        // Records the hero types already accepted in this pass, so a repeated type can be
        // detected.
        List<HeroType> heroTypes = new List<HeroType>();

        for (int i = 0; i < Configs.Length; i++)
        {
            // Example: types A, B, A fail at the third entry with "duplicated hero A", after B's
            // checks have already run.
            if (heroTypes.Contains(Configs[i].HeroType))
            {
                message += "HeroConfigs | duplicated hero " + Configs[i].HeroType + "\n";
                return false;
            }

            if (!Configs[i].Initialize(ref message))
            {
                message += "HeroConfigs | " + Configs[i].HeroType + " Initialize failed\n";
                return false;
            }

            // Recorded only after the hero's own Initialize succeeds.
            heroTypes.Add(Configs[i].HeroType);
        }

        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        // Stops at the first hero whose references fail, so the heroes after it are not resolved.
        for (int i = 0; i < Configs.Length; i++)
        {
            if (!Configs[i].ResolveReferences(ref message))
            {
                message += "HeroConfigs | ResolveReferences " + Configs[i].HeroType + " failed\n";
                return false;
            }
        }

        return true;
    }

    #endregion
}
