/*
 * Holds the settings ReduceCooldownBehavior reads on each kill: Value gives the seconds taken off
 * by level, and ReduceAtWork also shortens a skill still working.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that shortens the cooldowns of its owner's skills.
    /// </summary>
    [Serializable]
    public class ReduceCooldownBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Value;
        public bool ReduceAtWork;

        public ReduceCooldownBehaviorConfig()
        {
            Type = BehaviorType.ReduceCooldown;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            // Failures are appended to message, so reports from several configs collect in one
            // string.
            if (!Value.CheckLevel(reqLevel))
            {
                message += "ReduceCooldownBehaviorConfig " + Name + " Value has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
