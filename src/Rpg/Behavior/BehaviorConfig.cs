/*
 * Base for the serialized settings of one behavior kind. Initialize checks the name and the
 * container list. ResolveReferences, run later, turns ContainersList names into
 * BehaviorContainerConfig objects, which Behavior uses for child and one-time containers.
 * CompareTo orders configs by Type and then by name.
 */
using System;
using UnityEngine;

namespace Rpg.Behavior
{
    [Serializable]
    public abstract class BehaviorConfig : IDatabaseConfig, IComparable<BehaviorConfig>
    {
        public string Name;

        /// <summary>
        /// Тип эффекта 
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, HideInInspector]
        public BehaviorType Type;

        public string[] ContainersList;

        /// <summary>
        /// Stays null until ResolveReferences succeeds with a non-null ContainersList.
        /// </summary>
        private BehaviorContainerConfig[] _BehaviorContainerConfigs;
        public BehaviorContainerConfig[] BehaviorContainerConfigs
        {
            get { return _BehaviorContainerConfigs; }
        }

        public int CompareTo(BehaviorConfig other)
        {
            if (Type != other.Type)
            {
                // The enum difference is negative when this Type sorts first. The alphanumeric
                // name comparison decides only when the types are equal.
                return Type - other.Type;
            }
            return ConfigHelper.AlphanumericComparison(Name, other.Name);
        }

        /// <summary>
        /// A name that parses as a number is refused.
        /// </summary>
        public virtual bool Initialize(ref string message)
        {
            float num;
            if (float.TryParse(Name, out num))
            {
                message += "Behavior " + Name + " cannot be a number!";
                return false;
            }
            // A null ContainersList passes. Otherwise every entry must be non-empty, and the first
            // empty entry stops the check with false.
            for (int i = 0; ContainersList != null && i < ContainersList.Length; i++)
            {
                if (string.IsNullOrEmpty(ContainersList[i]))
                {
                    message += "Behavior " + Name + " container " + i + " name is empty!";
                    return false;
                }
            }
            return true;
        }

        public virtual bool ResolveReferences(ref string message)
        {
            if (ContainersList != null)
            {
                // The array is filled locally and assigned only when every name resolves, so a
                // failed lookup leaves the previous value in place.
                var cfgs = new BehaviorContainerConfig[ContainersList.Length];
                for (int i = 0; i < ContainersList.Length; i++)
                {
                    cfgs[i] = DataBase.BehaviorContainerConfigs[ContainersList[i]];
                    if (cfgs[i] == null)
                    {
                        message += "BehaviorContainer " + ContainersList[i] + " not found!";
                        return false;
                    }
                }
                _BehaviorContainerConfigs = cfgs;
            }
            return true;
        }

        public abstract bool CheckLevel(int reqLevel, ref string message);
    }
}
