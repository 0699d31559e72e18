using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that adds to its owner for a while.
    /// </summary>
    [Serializable]
    public class TemporaryAdditionBehaviorConfig : BehaviorConfig
    {
        public TemporaryAdditionBehaviorConfig()
        {
            Type = BehaviorType.TemporaryAddition;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
