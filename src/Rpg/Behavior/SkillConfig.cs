/*
 * Serializable description of one skill, checked in two passes. Initialize checks its own fields
 * and its requirement block. ResolveReferences then looks up the behavior container in DataBase,
 * caches it for the BehaviorContainerConfig property and checks LimitLevel against it. The level
 * check descends through every behavior of the container and into each container those behaviors
 * list, so the skill is rejected if any container or behavior it reaches cannot take LimitLevel.
 * Every failure appends a line to the shared message and returns false at the first problem.
 */
using System;
using UnityEngine;

namespace Rpg.Behavior
{
    [Serializable]
    public class SkillConfig : IDatabaseConfig, IComparable<SkillConfig>
    {
        public string ID;
        public string BehaviorContainer;
        public int LimitLevel;
        public bool InheritInitiatorLevel;
        public bool Activatable;
        public SkillRequirementConfig RequirementConfig;

        public bool Initialize(ref string message)
        {
            if (string.IsNullOrEmpty(ID))
            {
                message += "ID empty is not allowed!\n";
                return false;
            }
            if (string.IsNullOrEmpty(BehaviorContainer))
            {
                message += "SkillConfig empty is not allowed!\n";
                return false;
            }

            // The requirement block is called even when it is disabled; in that case its
            // Initialize returns true at once.
            if (!RequirementConfig.Initialize(ref message))
            {
                message += "SkillConfig RequirementConfig init failed!\n";
                return false;
            }

            return true;
        }

        public bool ResolveReferences(ref string message)
        {
            // A null lookup result is reported as not found; the cached value stays null in that
            // case.
            _BehaviorContainerConfig = DataBase.BehaviorContainerConfigs[BehaviorContainer];
            if (_BehaviorContainerConfig == null)
            {
                message += "SkillConfig " + ID + " BehaviorContainer = " + BehaviorContainer + " not found!\n";
                return false;
            }
            if (!CheckLevel(_BehaviorContainerConfig, ref message))
            {
                message += "SkillConfig " + ID + " BehaviorContainer = " + BehaviorContainer + " checkLevel failed!\n";
                return false;
            }

            if (!RequirementConfig.ResolveReferences(ref message))
            {
                message += "SkillConfig " + ID + " RequirementConfig ResolveReferences failed!\n";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Depth first: the container itself, then each behavior it lists, then each sub-container
        /// those behaviors name. Because nested calls append their lines before the caller appends
        /// its own, the message reads from the innermost failure outward.
        /// </summary>
        private bool CheckLevel(BehaviorContainerConfig container, ref string message)
        {
            if (!container.CheckLevel(LimitLevel, ref message))
            {
                message += "SkillConfig " + ID + " BehaviorContainer = " + container.ID + " required level count = " + LimitLevel + " !\n";
                return false;
            }

            for (int i = 0; i < container.Behaviors.Length; i++)
            {
                BehaviorConfig behavior = DataBase.BehaviorConfigs[container.Behaviors[i].ID];
                if (behavior == null)
                {
                    message += "SkillConfig " + ID + "BehaviorContainer = " + container.ID + " behavior " + container.Behaviors[i].ID + " not foud!\n";
                    return false;
                }

                if (!behavior.CheckLevel(LimitLevel, ref message))
                {
                    message += "SkillConfig " + ID + "BehaviorContainer = " + container.ID + " behavior " + behavior.Name + " required level count = " + LimitLevel + "\n";
                    return false;
                }

                // A behavior without a ContainersList ends the descent on that branch.
                if (behavior.ContainersList != null)
                {
                    for (int c = 0; c < behavior.ContainersList.Length; c++)
                    {
                        BehaviorContainerConfig subContainer = DataBase.BehaviorContainerConfigs[behavior.ContainersList[c]];
                        if (subContainer == null)
                        {
                            message += "SkillConfig " + ID + "BehaviorContainer = " + container.ID + " behavior " + behavior.Name + " ContainersList [" + c + "] = " + behavior.ContainersList[c] + " not foud!\n";
                            return false;
                        }

                        if (!CheckLevel(subContainer, ref message))
                        {
                            message += "SkillConfig " + ID + "BehaviorContainer = " + container.ID + " behavior " + behavior.Name + " ContainersList [" + c + "] = " + behavior.ContainersList[c] + " required level count = " + LimitLevel + "\n";
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public BehaviorContainerConfig BehaviorContainerConfig { get { return _BehaviorContainerConfig; } }
        private BehaviorContainerConfig _BehaviorContainerConfig;

        /// <summary>
        /// Compares only IDs, so two configs with equal IDs sort as equal whatever their other
        /// fields hold.
        /// </summary>
        public int CompareTo(SkillConfig cfg)
        {
            return ConfigHelper.AlphanumericComparison(ID, cfg.ID);
        }

        /// <summary>
        /// True only when requirements are enabled and at least one entry is an activator. The flag
        /// is set in RequirementConfig.ResolveReferences, so before that pass it reads false.
        /// </summary>
        public bool HasRequirements { get { return RequirementConfig.HasRequirements(); } }
    }
}
