using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that adds to its owner for a while.
    /// </summary>
    [Serializable]
    public class TemporaryAdditionBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Duration;

        public TemporaryAdditionBehaviorConfig()
        {
            Type = BehaviorType.TemporaryAddition;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Duration.CheckLevel(reqLevel))
            {
                message += "TemporaryAdditionBehaviorConfig " + Name + " Duration has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
