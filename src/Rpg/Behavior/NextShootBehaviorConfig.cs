/*
 * Holds the settings of a behavior tied to its owner's next shot, and checks that its
 * level-dependent parts cover a required level. CheckLevel stops at the first failure. A short
 * Cooldown formula adds its own line to the message. A failing buff writes to the message itself
 * through the shared ref string.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that gives buffs with its owner's next shot.
    /// </summary>
    [Serializable]
    public class NextShootBehaviorConfig : BehaviorConfig
    {
        public EffectName EffectName = EffectName.None;
        public bool ApplyImmediatly;
        public FormulaConfig Cooldown;
        public EntityType[] EntityTypes;
        public BehaviorBuff[] OwnerBuffs;
        public BehaviorBuff[] TargetBuffs;

        public NextShootBehaviorConfig()
        {
            Type = BehaviorType.NextShoot;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Cooldown.CheckLevel(reqLevel))
            {
                message += "NextShootBehaviorConfig " + Name + " Cooldown has less than " + reqLevel + " levels!\n";
                return false;
            }
            // Owner buffs are checked before target buffs, so a failing owner buff leaves the
            // target buffs unchecked.
            for (int i = 0; i < OwnerBuffs.Length; i++)
            {
                if (!OwnerBuffs[i].CheckLevel(reqLevel, ref message))
                    return false;
            }
            for (int i = 0; i < TargetBuffs.Length; i++)
            {
                if (!TargetBuffs[i].CheckLevel(reqLevel, ref message))
                    return false;
            }
            return true;
        }
    }
}
