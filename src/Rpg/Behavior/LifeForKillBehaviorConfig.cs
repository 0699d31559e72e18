using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that heals its owner for a kill.
    /// </summary>
    [Serializable]
    public class LifeForKillBehaviorConfig : BehaviorConfig
    {
        public LifeForKillBehaviorConfig()
        {
            Type = BehaviorType.LifeForKill;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
