/*
 * Holds the buffs given to a killer and checks each one against a required level.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts on its owner's death.
    /// </summary>
    [Serializable]
    public class DeathBehaviorConfig : BehaviorConfig
    {
        public BehaviorBuff[] KillerBuffs;

        public DeathBehaviorConfig()
        {
            Type = BehaviorType.Death;
        }

        /// <summary>
        /// Lets each buff append its own message and stops at the first failure; an empty
        /// KillerBuffs array passes.
        /// </summary>
        public override bool CheckLevel(int reqLevel, ref string message)
        {
            for (int i = 0; i < KillerBuffs.Length; i++)
            {
                if (!KillerBuffs[i].CheckLevel(reqLevel, ref message))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
