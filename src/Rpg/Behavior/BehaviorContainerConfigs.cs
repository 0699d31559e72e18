/*
 * Holds every container from the XML array and indexes them by ID. Initialize rebuilds the
 * dictionary, initializing each container before adding it, and fails on the first bad container
 * or repeated ID. ResolveReferences then resolves each container in array order, stopping at the
 * first failure.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rpg.Behavior
{
    /// <summary>
    /// Every behavior container, found by ID.
    /// </summary>
    [Serializable]
    public class BehaviorContainerConfigs : IDatabaseConfig
    {
        public BehaviorContainerConfig[] BehaviorContainers;

        [XmlIgnore]
        public Dictionary<string, BehaviorContainerConfig> Dictionary;

        /// <summary>
        /// The container of that ID, or null.
        /// </summary>
        public BehaviorContainerConfig this[string id]
        {
            // Works only after Initialize has built Dictionary, and a null id throws.
            get
            {
                BehaviorContainerConfig config;
                Dictionary.TryGetValue(id, out config);
                return config;
            }
        }

        public bool Initialize(ref string message)
        {
            // A new dictionary on each call, so a second Initialize does not see the old entries
            // as duplicates. After a failure it holds only the containers before the bad one.
            Dictionary = new Dictionary<string, BehaviorContainerConfig>();
            for (int i = 0; i < BehaviorContainers.Length; i++)
            {
                if (!BehaviorContainers[i].Initialize(ref message))
                    return false;
                if (Dictionary.ContainsKey(BehaviorContainers[i].ID))
                {
                    message += "BehaviorContainerConfigs | duplicate ID " + BehaviorContainers[i].ID + "\n";
                    return false;
                }
                Dictionary.Add(BehaviorContainers[i].ID, BehaviorContainers[i]);
            }
            return true;
        }

        public bool ResolveReferences(ref string message)
        {
            for (int i = 0; i < BehaviorContainers.Length; i++)
            {
                if (!BehaviorContainers[i].ResolveReferences(ref message))
                    return false;
            }
            return true;
        }
    }
}
