/*
 * Holds the health-fraction threshold formula and checks that it covers a required level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts when its owner's health changes.
    /// </summary>
    [Serializable]
    public class HealthChangedBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Threshold;

        public HealthChangedBehaviorConfig()
        {
            Type = BehaviorType.HealthChanged;
        }

        /// <summary>
        /// Appends one line naming this config to message, and returns false, when Threshold has
        /// fewer than reqLevel levels.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Threshold.CheckLevel(reqLevel))
            {
                message += "HealthChangedBehaviorConfig " + Name + " Threshold has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
