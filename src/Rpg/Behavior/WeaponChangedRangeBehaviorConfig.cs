using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that follows its owner's weapon range.
    /// </summary>
    [Serializable]
    public class WeaponChangedRangeBehaviorConfig : BehaviorConfig
    {
        public WeaponChangedRangeBehaviorConfig()
        {
            Type = BehaviorType.WeaponChangedRange;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
