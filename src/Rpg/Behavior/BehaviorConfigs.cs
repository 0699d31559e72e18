/*
 * Holds behavior configs grouped by kind as serialized arrays and merges them into one dictionary
 * keyed by name. Initialize must run before the indexer or ResolveReferences, because both read
 * Dictionary. Initialize creates the dictionary, feeds each array in the listed order through
 * AddBehaviors and AddItem, and runs each config's own Initialize. Errors collect in the shared
 * message string. ResolveReferences then asks every stored config to resolve its container names.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Rpg.Behavior
{
    [Serializable]
    public class BehaviorConfigs: IDatabaseConfig
    {
        public PersistentBehaviorConfig[] Persistent;
        public AuraBehaviorConfig[] Aura;
        public TemporaryBehaviorConfig[] Temporary;
        public MultipleTargetsBehaviorConfig[] MultipleTargets;
        public LifeForKillBehaviorConfig[] LifeForKill;
        public LifeForDamageBehaviorConfig[] LifeForDamage;
        public MadeDamageBehaviorConfig[] MadeDamage;
        public MassHealBehaviorConfig[] MassHeal;
        public NextShootBehaviorConfig[] NextShoot;
        public TemporaryAdditionBehaviorConfig[] TemporaryAddition;
        public EventBuffBehaviorConfig[] EventBuff;
        public HealthChangedBehaviorConfig[] HealthChanged;
        public ModifyParameterBehaviorConfig[] ModifyParameter;
        public BattleLevelBehaviorConfig[] BattleLevel;
        public UseItemBehaviorConfig[] UseItem;
        public ReduceCooldownBehaviorConfig[] ReduceCooldown;
        public ItemPriceBehaviorConfig[] ItemPrice;
        public DeathBehaviorConfig[] Death;
        public DamageInRadiusBehaviorConfig[] DamageInRadius;
        public EntityDistanceBehaviorConfig[] EntityDistance;
        public WeaponChangedRangeBehaviorConfig[] WeaponChangedRange;
        public EventStateBehaviorConfig[] EventState;
        public WeaponStackBonusBehaviorConfig[] WeaponStackBonus;
        public RespawnBehaviorConfig[] Respawn;
        

        [XmlIgnore, HideInInspector]// Don't export it!
        public Dictionary<string, BehaviorConfig> Dictionary;

        public BehaviorConfig this[string id]
        {
            get 
            {
                // An unknown id logs an error and returns null instead of throwing, so callers
                // must handle null.
                if (!Dictionary.ContainsKey(id))
                {
                    Debug.LogError("BehaviorConfig " + id + " not found!");
                    return null;
                }
                return Dictionary[id];
            }
        }

        #region IDatabaseConfig

        public bool Initialize(ref string message)
        {
            // A new dictionary on each call, so running Initialize again discards the earlier
            // entries.
            Dictionary = new Dictionary<string, BehaviorConfig>();

            // The order matters when names collide. A config in a later array replaces one with
            // the same name in an earlier array; for example, a Respawn entry named like a
            // Persistent entry wins.
            AddBehaviors(Persistent, ref message);
            AddBehaviors(Aura, ref message);
            AddBehaviors(Temporary, ref message);
            AddBehaviors(MultipleTargets, ref message);
            AddBehaviors(LifeForKill, ref message);
            AddBehaviors(LifeForDamage, ref message);
            AddBehaviors(MadeDamage, ref message);
            AddBehaviors(MassHeal, ref message);
            AddBehaviors(NextShoot, ref message);
            AddBehaviors(TemporaryAddition, ref message);
            AddBehaviors(EventBuff, ref message);
            AddBehaviors(HealthChanged, ref message);
            AddBehaviors(ModifyParameter, ref message);
            AddBehaviors(BattleLevel, ref message);
            AddBehaviors(UseItem, ref message);
            AddBehaviors(ReduceCooldown, ref message);
            AddBehaviors(ItemPrice, ref message);
            AddBehaviors(Death, ref message);
            AddBehaviors(DamageInRadius, ref message);
            AddBehaviors(EntityDistance, ref message);
            AddBehaviors(WeaponChangedRange, ref message);
            AddBehaviors(EventState, ref message);
            AddBehaviors(WeaponStackBonus, ref message);
            AddBehaviors(Respawn, ref message);

            // Returns true only when message is empty. This includes the duplicate-name notes, and
            // any text message already held on entry, even though those configs were still stored.
            return string.IsNullOrEmpty(message);
        }

        public bool ResolveReferences(ref string message)
        {
            // Stops at the first config that fails, and the configs after it are left unresolved.
            foreach (var item in Dictionary)
            {
                if (!item.Value.ResolveReferences(ref message))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion IDatabaseConfig

        /// <summary>
        /// Arrays absent from the data are null and skipped. AddItem's result is ignored, so one
        /// rejected entry does not stop the rest.
        /// </summary>
        private void AddBehaviors(BehaviorConfig[] cfgs, ref string message)
        {
            if (cfgs == null)
            {
                return;
            }
            for(int i = 0; i < cfgs.Length; i++)
            {
                AddItem(cfgs[i].Name, cfgs[i], ref message);
            }
        }

        private bool AddItem(string id, BehaviorConfig config, ref string message)
        {
            // A null or empty name is rejected before the config's own Initialize runs, so that
            // config is neither validated nor stored.
            if (string.IsNullOrEmpty(id))
            {
                message += "Empty name denied\n";
                return false;
            }
            if (Dictionary.ContainsKey(id))
            {
                // The note is only appended here. The new config overwrites the old one below only
                // if its Initialize succeeds; otherwise the earlier config stays.
                message = message + "Duplicate name " + id + " (replaced)!\n";
            }
            if(!config.Initialize(ref message))
            {
                return false;
            }
            Dictionary[id] = config;
            return true;
        }
    }
}
