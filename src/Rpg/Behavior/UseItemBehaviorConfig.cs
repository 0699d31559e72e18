using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts when its owner uses an item.
    /// </summary>
    [Serializable]
    public class UseItemBehaviorConfig : BehaviorConfig
    {
        public UseItemBehaviorConfig()
        {
            Type = BehaviorType.UseItem;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
