using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts on its owner's death.
    /// </summary>
    [Serializable]
    public class DeathBehaviorConfig : BehaviorConfig
    {
        public DeathBehaviorConfig()
        {
            Type = BehaviorType.Death;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
