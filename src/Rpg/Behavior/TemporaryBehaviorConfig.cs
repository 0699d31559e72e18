using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that works for a while, then cools down.
    /// </summary>
    [Serializable]
    public class TemporaryBehaviorConfig : BehaviorConfig
    {
        public TemporaryBehaviorConfig()
        {
            Type = BehaviorType.Temporary;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
