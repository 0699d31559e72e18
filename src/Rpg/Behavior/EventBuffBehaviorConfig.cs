using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that gives buffs on an event of its owner.
    /// </summary>
    [Serializable]
    public class EventBuffBehaviorConfig : BehaviorConfig
    {
        public EventBuffBehaviorConfig()
        {
            Type = BehaviorType.EventBuff;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
