using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// A buff a behavior gives, with its chance by level (1 or more means always).
    /// </summary>
    [Serializable]
    public class BehaviorBuff
    {
        public string Buff;
        public FormulaConfig Probability;

        public bool CheckLevel(int reqLevel, ref string message)
        {
            if (!Probability.CheckLevel(reqLevel))
            {
                message += "BehaviorBuff " + Buff + " Probability has less than " + reqLevel + " levels!\n";
                return false;
            }
            return true;
        }
    }
}
