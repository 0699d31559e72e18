using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that depends on the distance to its owner's target.
    /// </summary>
    [Serializable]
    public class EntityDistanceBehaviorConfig : BehaviorConfig
    {
        public EntityDistanceBehaviorConfig()
        {
            Type = BehaviorType.EntityDistance;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
