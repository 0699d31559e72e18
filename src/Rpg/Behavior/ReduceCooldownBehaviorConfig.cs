using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that shortens the cooldowns of its owner's skills.
    /// </summary>
    [Serializable]
    public class ReduceCooldownBehaviorConfig : BehaviorConfig
    {
        public ReduceCooldownBehaviorConfig()
        {
            Type = BehaviorType.ReduceCooldown;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
