using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a behavior that acts on the units around its owner.
    /// </summary>
    [Serializable]
    public class AuraBehaviorConfig : BehaviorConfig
    {
        public AuraBehaviorConfig()
        {
            Type = BehaviorType.Aura;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
