using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that heals its owner for a kill.
    /// </summary>
    [Serializable]
    public class LifeForKillBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Health;

        public LifeForKillBehaviorConfig()
        {
            Type = BehaviorType.LifeForKill;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Health.CheckLevel(reqLevel))
            {
                message += "LifeForKillBehaviorConfig " + Name + " Health has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
