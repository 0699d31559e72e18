using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a temporary behavior that also reaches the units around its target.
    /// </summary>
    [Serializable]
    public class MultipleTargetsBehaviorConfig : TemporaryBehaviorConfig
    {
        public FormulaConfig Radius;
        public TargetType TargetType;

        public MultipleTargetsBehaviorConfig()
        {
            Type = BehaviorType.MultipleTargets;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Radius.CheckLevel(reqLevel))
            {
                message += "MultipleTargetsBehaviorConfig " + Name + " Radius has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
