using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts when its owner deals damage.
    /// </summary>
    [Serializable]
    public class MadeDamageBehaviorConfig : BehaviorConfig
    {
        public MadeDamageBehaviorConfig()
        {
            Type = BehaviorType.MadeDamage;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
