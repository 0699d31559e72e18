using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that heals its owner by the damage it deals.
    /// </summary>
    [Serializable]
    public class LifeForDamageBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Fraction;

        public LifeForDamageBehaviorConfig()
        {
            Type = BehaviorType.LifeForDamage;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Fraction.CheckLevel(reqLevel))
            {
                message += "LifeForDamageBehaviorConfig " + Name + " Fraction has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
