using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// Config of a passive behavior: its parameters hold while the container lives.
    /// </summary>
    [Serializable]
    public class PersistentBehaviorConfig : BehaviorConfig
    {
        public PersistentBehaviorConfig()
        {
            Type = BehaviorType.Persistent;
        }

        public override bool CheckLevel(int reqLevel, ref string message)
        {
            return true;
        }
    }
}
