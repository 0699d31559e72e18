using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that heals its owner by the damage it deals.
    /// </summary>
    [Serializable]
    public class LifeForDamageBehaviorConfig : BehaviorConfig
    {
        public LifeForDamageBehaviorConfig()
        {
            Type = BehaviorType.LifeForDamage;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
