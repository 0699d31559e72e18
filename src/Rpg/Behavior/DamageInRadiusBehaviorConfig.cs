using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that damages the units around its owner.
    /// </summary>
    [Serializable]
    public class DamageInRadiusBehaviorConfig : BehaviorConfig
    {
        public DamageInRadiusBehaviorConfig()
        {
            Type = BehaviorType.DamageInRadius;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
