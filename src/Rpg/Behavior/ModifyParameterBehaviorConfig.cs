using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that changes its owner's health every second while it works.
    /// </summary>
    [Serializable]
    public class ModifyParameterBehaviorConfig : BehaviorConfig
    {
        public EffectName EffectName = EffectName.None;
        public FormulaConfig PerSecond;
        public bool StopNearBase;

        public ModifyParameterBehaviorConfig()
        {
            Type = BehaviorType.ModifyParameter;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            if (!PerSecond.CheckLevel(reqLevel))
            {
                message += "ModifyParameterBehaviorConfig " + Name + " PerSecond has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
