/*
 * Holds the owner and attacker buff lists and checks each buff against a required level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that gives buffs on an event of its owner.
    /// </summary>
    [Serializable]
    public class EventBuffBehaviorConfig : BehaviorConfig
    {
        public BehaviorBuff[] OwnerBuffs;
        public BehaviorBuff[] AttackerBuffs;

        public EventBuffBehaviorConfig()
        {
            Type = BehaviorType.EventBuff;
        }

        /// <summary>
        /// OwnerBuffs are checked first, then AttackerBuffs. The first failing buff writes its
        /// message and ends the check, so later failures go unreported. Empty arrays pass.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            for (int i = 0; i < OwnerBuffs.Length; i++)
            {
                if (!OwnerBuffs[i].CheckLevel(reqLevel, ref message))
                {
                    return false;
                }
            }
            for (int i = 0; i < AttackerBuffs.Length; i++)
            {
                if (!AttackerBuffs[i].CheckLevel(reqLevel, ref message))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
