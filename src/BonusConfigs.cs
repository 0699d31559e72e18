/*
 * Holds all bonus configs. Initialize validates each one and indexes it by ID in Dictionary, and
 * ResolveReferences then asks every bonus to resolve its own links. Both stop at the first bonus
 * that fails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class BonusConfigs : IDatabaseConfig
{
    public BonusConfig[] Bonuses;

    #region IDatabaseConfig

    /// <summary>
    /// Built at runtime, so it is kept out of the XML file and the inspector.
    /// </summary>
    [HideInInspector, XmlIgnore]
    public Dictionary<string, BonusConfig> Dictionary;

    public bool Initialize(ref string message)
    {
        // Recreated on each call, so reinitializing drops stale entries.
        Dictionary = new Dictionary<string, BonusConfig>();

        // Fill Dictionary
        for (int i = 0; i < Bonuses.Length; i++)
        {
            var bonus = Bonuses[i];

            if (string.IsNullOrEmpty(bonus.ID))
            {
                message += string.Format("BonusConfigs | Initialize ID not specified!\n");
                return false;
            }

            // A repeated ID fails the whole initialization, and the first entry with that ID stays
            // in Dictionary.
            if (Dictionary.ContainsKey(bonus.ID))
            {
                message += string.Format("BonusConfigs | Initialize duplicate name {0} (replaced)!\n", bonus.ID);
                return false;
            }

            if (!bonus.Initialize(ref message))
            {
                message += string.Format("BonusConfigs | Initialize Buff {0} error\n!", bonus.ID);
                return false;
            }

            // Added only after the bonus's own Initialize succeeds, so the dictionary holds only
            // validated bonuses.
            Dictionary.Add(bonus.ID, Bonuses[i]);
        }
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        for (int i = 0; i < Bonuses.Length; i++)
        {
            if (!Bonuses[i].ResolveReferences(ref message))
            {
                message += string.Format("BonusConfigs | ResolveReferences Buff {0} error\n!", Bonuses[i].ID);
                return false;
            }
        }
        return true;
    }

    #endregion
}
