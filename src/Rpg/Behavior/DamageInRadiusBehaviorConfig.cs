/*
 * Holds the serialized settings of the radius-damage behavior and checks that its level-dependent
 * formulas cover a required level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that damages the units around its owner.
    /// </summary>
    [Serializable]
    public class DamageInRadiusBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Radius;
        public FormulaConfig Damage;
        public DamageArmorType DamageType;
        public float Period = 1;
        public TargetType TargetType = TargetType.Enemy;
        public EntityType[] EntityTypes;

        public DamageInRadiusBehaviorConfig()
        {
            Type = BehaviorType.DamageInRadius;
        }

        /// <summary>
        /// Checks Radius before Damage and stops at the first formula with fewer than reqLevel
        /// levels, appending one line to message and returning false. So when both fall short, only
        /// Radius is reported.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Radius.CheckLevel(reqLevel))
            {
                message += "DamageInRadiusBehaviorConfig " + Name + " Radius has less than " + reqLevel + " levels!\n";
                return false;
            }
            if (!Damage.CheckLevel(reqLevel))
            {
                message += "DamageInRadiusBehaviorConfig " + Name + " Damage has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
