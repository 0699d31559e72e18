/*
 * Serialized description of a buff: its ID, the name of its behavior container, targeting rules
 * and a picture name. Buffs.Server_AddBuff checks the targeting rules through
 * EntityHelper.CanApply. Initialize validates the fields. ResolveReferences looks up the container
 * config that Buff passes to its base constructor.
 */
using System;
using UnityEngine;

namespace Rpg.Behavior
{
    [Serializable]
    public class BuffConfig : IDatabaseConfig
    {
        public string ID;

        public string BehaviorContainer;

        /// <summary>
        /// Is buff applied to itself
        /// </summary>
        public bool ApplyToSelf;

        public TargetType TargetType;

        public EntityType[] EntityTypes;

        public string PictureName;

        private BehaviorContainerConfig _BehaviorContainerConfig;
        public BehaviorContainerConfig BehaviorContainerConfig
        {
            get { return _BehaviorContainerConfig; }
        }
        
        public bool Initialize(ref string message)
        {
            if (string.IsNullOrEmpty(ID))
            {
                message += "ID empty is not allowed!\n";
            }

            if (string.IsNullOrEmpty(BehaviorContainer))
            {
                message += "BehaviorContainer empty is not allowed!\n";
            }

            // The result depends on the whole shared message, so text added by earlier configs
            // makes this return false even when ID and BehaviorContainer are both set.
            return string.IsNullOrEmpty(message);
        }

        public bool ResolveReferences(ref string message)
        {
            _BehaviorContainerConfig = DataBase.BehaviorContainerConfigs[BehaviorContainer];

            // A lookup that yields null is reported, and _BehaviorContainerConfig stays null.
            if (_BehaviorContainerConfig == null)
            {
                message += "Behavior " + BehaviorContainer + " not found!\n";
                return false;
            }
            return true;
        }
    }
}
