using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that grows with each hit of its owner's weapon.
    /// </summary>
    [Serializable]
    public class WeaponStackBonusBehaviorConfig : BehaviorConfig
    {
        public int MaxCount;
        public float ResetTime;

        public WeaponStackBonusBehaviorConfig()
        {
            Type = BehaviorType.WeaponStackBonus;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
