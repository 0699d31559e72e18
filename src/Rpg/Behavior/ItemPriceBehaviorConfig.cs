using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that changes the prices its owner pays for items.
    /// </summary>
    [Serializable]
    public class ItemPriceBehaviorConfig : BehaviorConfig
    {
        public ItemPriceBehaviorConfig()
        {
            Type = BehaviorType.ItemPrice;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
