/*
 * Holds the serialized skill array and builds a by-ID dictionary from it. Initialize must run
 * before the indexer, which reads that dictionary. Initialize validates the skills in array order
 * and stops at the first empty ID, repeated ID or failed skill, so later entries never reach the
 * dictionary. ResolveReferences walks the array rather than the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Rpg.Behavior
{
    [Serializable]
    public class SkillConfigs : IDatabaseConfig
    {
        public SkillConfig[] Skills;

        [XmlIgnore]
        [HideInInspector]
        public Dictionary<string, SkillConfig> Dictionary;

        /// <summary>
        /// An unknown name logs an error and returns null instead of throwing, so callers must
        /// check the result.
        /// </summary>
        public SkillConfig this[string name]
        {
            get
            {
                if (!Dictionary.ContainsKey(name))
                {
                    Debug.LogError("В SkillConfigs нет скилла " + name);
                    return null;
                }
                return Dictionary[name];
            }
        }

        public bool Initialize(ref string message)
        {
            Dictionary = new Dictionary<string, SkillConfig>();
            for (int i = 0; i < Skills.Length; i++)
            {
                SkillConfig item = Skills[i];
                if (string.IsNullOrEmpty(item.ID))
                {
                    message += "SkillConfigs[" + i + "] ID not specified!\n";
                    return false;
                }
                else if (Dictionary.ContainsKey(item.ID))
                {
                    // A repeated ID fails the whole load; the earlier entry with that ID stays in
                    // the dictionary.
                    message += "Duplicate name " + item.ID + " (replaced)!\n";
                    return false;
                }
                if (!item.Initialize(ref message))
                {
                    message += "Skill " + item.ID + " Initialize failed!\n";
                    return false;
                }
                Dictionary.Add(item.ID, Skills[i]);
            }

            return true;
        }

        public bool ResolveReferences(ref string message)
        {
            for (int i = 0; i < Skills.Length; i++)
            {
                if (!Skills[i].ResolveReferences(ref message))
                {
                    message += "Skill " + Skills[i].ID + " ResolveReferences failed!\n";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Linear search in array order; returns -1 when no skill has that ID.
        /// </summary>
        public int IndexOf(string id)
        {
            for (int i = 0; i < Skills.Length; i++)
            {
                if (Skills[i].ID == id)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
