using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that heals the allies around its owner.
    /// </summary>
    [Serializable]
    public class MassHealBehaviorConfig : BehaviorConfig
    {
        public MassHealBehaviorConfig()
        {
            Type = BehaviorType.MassHeal;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
