using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts when its owner's health changes.
    /// </summary>
    [Serializable]
    public class HealthChangedBehaviorConfig : BehaviorConfig
    {
        public HealthChangedBehaviorConfig()
        {
            Type = BehaviorType.HealthChanged;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
