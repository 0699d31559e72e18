/*
 * Holds the effect, radius, heal amount, cooldown and target types of the mass heal, and checks
 * its three formulas against a required level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that heals the allies around its owner.
    /// </summary>
    [Serializable]
    public class MassHealBehaviorConfig : BehaviorConfig
    {
        public EffectName EffectName = EffectName.None;
        public FormulaConfig Radius;
        public FormulaConfig Health;
        public FormulaConfig Cooldown;
        public EntityType[] EntityTypes;

        public MassHealBehaviorConfig()
        {
            Type = BehaviorType.MassHeal;
        }

        /// <summary>
        /// Checks Radius, then Health, then Cooldown, and stops at the first one with fewer than
        /// reqLevel levels, so at most one line is appended to message per call. EffectName and
        /// EntityTypes are not checked.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Radius.CheckLevel(reqLevel))
            {
                message += "MassHealBehaviorConfig " + Name + " Radius has less than " + reqLevel + " levels!\n";
                return false;
            }
            if (!Health.CheckLevel(reqLevel))
            {
                message += "MassHealBehaviorConfig " + Name + " Health has less than " + reqLevel + " levels!\n";
                return false;
            }
            if (!Cooldown.CheckLevel(reqLevel))
            {
                message += "MassHealBehaviorConfig " + Name + " Cooldown has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
