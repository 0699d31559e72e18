/*
 * Holds the buffs for the owner that deals damage and for its victim, and checks each buff against
 * a required level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts when its owner deals damage.
    /// </summary>
    [Serializable]
    public class MadeDamageBehaviorConfig : BehaviorConfig
    {
        public BehaviorBuff[] OwnerBuffs;
        public BehaviorBuff[] TargetBuffs;

        public MadeDamageBehaviorConfig()
        {
            Type = BehaviorType.MadeDamage;
        }

        /// <summary>
        /// OwnerBuffs are checked before TargetBuffs. The first buff that fails writes its own
        /// message and ends the check. Empty arrays pass.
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
