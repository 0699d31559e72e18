/*
 * Config of a behavior that reacts when its owner uses one of Items, giving TargetBuffs to one
 * target or to the entities within Radius.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts when its owner uses an item.
    /// </summary>
    [Serializable]
    public class UseItemBehaviorConfig : BehaviorConfig
    {
        public string[] Items;
        public FormulaConfig Radius;
        public BehaviorBuff[] TargetBuffs;

        public UseItemBehaviorConfig()
        {
            Type = BehaviorType.UseItem;
        }

        /// <summary>
        /// Only Radius and TargetBuffs depend on level, while Items is a plain list. The first
        /// failing part ends the check, and a failing buff leaves its message through the ref
        /// string.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Radius.CheckLevel(reqLevel))
            {
                message += "UseItemBehaviorConfig " + Name + " Radius has less than " + reqLevel + " levels!\n";
                return false;
            }
            for (int i = 0; i < TargetBuffs.Length; i++)
            {
                if (!TargetBuffs[i].CheckLevel(reqLevel, ref message))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
