using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that follows its owner's battle level.
    /// </summary>
    [Serializable]
    public class BattleLevelBehaviorConfig : BehaviorConfig
    {
        public BattleLevelBehaviorConfig()
        {
            Type = BehaviorType.BattleLevel;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
