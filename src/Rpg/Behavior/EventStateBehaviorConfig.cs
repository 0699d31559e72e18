using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that an event of its owner switches on and off.
    /// </summary>
    [Serializable]
    public class EventStateBehaviorConfig : BehaviorConfig
    {
        public EffectName EffectName = EffectName.None;

        public EventStateBehaviorConfig()
        {
            Type = BehaviorType.EventState;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
