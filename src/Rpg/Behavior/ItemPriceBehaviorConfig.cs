using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that changes the prices its owner pays for items.
    /// </summary>
    [Serializable]
    public class ItemPriceBehaviorConfig : BehaviorConfig
    {
        public ItemType[] ItemTypes;
        public FormulaConfig Multiplier;

        public ItemPriceBehaviorConfig()
        {
            Type = BehaviorType.ItemPrice;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Multiplier.CheckLevel(reqLevel))
            {
                message += "ItemPriceBehaviorConfig " + Name + " Multiplier has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
