/*
 * Loads buff configs from a serialized array into a dictionary keyed by ID, which Buffs reads
 * through the indexer. Initialize must run first. It needs a non-null Buffs array and stops at the
 * first entry that fails or repeats an ID. ResolveReferences then resolves every buff's container.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Rpg.Behavior
{
    [Serializable]
    public class BuffConfigs: IDatabaseConfig
    {
        public BuffConfig[] Buffs;

        [XmlIgnore, HideInInspector]// Don't export it! 
        public Dictionary<string, BuffConfig> Dictionary;

        public BuffConfig this[string name]
        {
            get
            {
                if (!Dictionary.ContainsKey(name))
                {
                    // A missing name throws ArgumentNullException with the name as the parameter
                    // name, while BehaviorConfigs returns null in the same case.
                    throw new ArgumentNullException(name);
                }
                return Dictionary[name];
            }
        }

        #region IDatabaseConfig

        public bool Initialize(ref string message)
        {
            Dictionary = new Dictionary<string, BuffConfig>();

            for (int i = 0; i < Buffs.Length; i++)
            {
                BuffConfig c = Buffs[i];
                if (!c.Initialize(ref message))
                {
                    message += "Buff " + c.ID + " initialization error!\n";
                    return false;
                }
                // A repeated ID ends initialization with false, and the first entry with that ID
                // stays in the dictionary.
                if (Dictionary.ContainsKey(c.ID))
                {
                    message += "Duplicate name " + c.ID + " (replaced)!\n";
                    return false;
                }
                Dictionary.Add(c.ID, Buffs[i]);
            }
            return string.IsNullOrEmpty(message);
        }

        public bool ResolveReferences(ref string message)
        {
            for (int i = 0; i < Buffs.Length; i++)
            {
                // Each result is ignored so that every buff is attempted and every missing
                // container is reported. Success is judged only by whether message is still empty.
                Buffs[i].ResolveReferences(ref message);
            }
            return string.IsNullOrEmpty(message);
        }

        #endregion IDatabaseConfig
    }
}
