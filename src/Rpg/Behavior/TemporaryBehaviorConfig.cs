/*
 * Config of a behavior that works for Duration and then cools down for Cooldown, both formulas
 * read by level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that works for a while, then cools down.
    /// </summary>
    [Serializable]
    public class TemporaryBehaviorConfig : BehaviorConfig
    {
        public EffectName EffectName = EffectName.None;
        public FormulaConfig Duration;
        public FormulaConfig Cooldown;

        public TemporaryBehaviorConfig()
        {
            Type = BehaviorType.Temporary;
        }

        /// <summary>
        /// Duration is checked first. If it falls short, Cooldown is not checked and only the
        /// Duration line goes into the message.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Duration.CheckLevel(reqLevel))
            {
                message += "TemporaryBehaviorConfig " + Name + " Duration has less than " + reqLevel + " levels!\n";
                return false;
            }
            if (!Cooldown.CheckLevel(reqLevel))
            {
                message += "TemporaryBehaviorConfig " + Name + " Cooldown has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
