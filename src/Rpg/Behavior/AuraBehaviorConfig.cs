/*
 * Declares what an aura reads: Radius as a level formula, and the target and entity types it may
 * touch. The constructor sets Type to Aura.
 */
using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts on the units around its owner.
    /// </summary>
    [Serializable]
    public class AuraBehaviorConfig : BehaviorConfig
    {
        public FormulaConfig Radius;
        public TargetType TargetType;
        public EntityType[] EntityTypes;
        public string PictureName;

        public AuraBehaviorConfig()
        {
            Type = BehaviorType.Aura;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            // Only Radius has per-level values, so it is the only field checked.
            if (!Radius.CheckLevel(reqLevel))
            {
                message += "AuraBehaviorConfig " + Name + " Radius has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
