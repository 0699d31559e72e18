using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that depends on the distance to its owner's target.
    /// </summary>
    [Serializable]
    public class EntityDistanceBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Distance;

        public EntityDistanceBehaviorConfig()
        {
            Type = BehaviorType.EntityDistance;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Distance.CheckLevel(reqLevel))
            {
                message += "EntityDistanceBehaviorConfig " + Name + " Distance has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
