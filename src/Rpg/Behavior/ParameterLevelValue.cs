using System;

namespace Rpg.Behavior
{
    /// <summary>
    /// A parameter that a behavior changes, with its value by level.
    /// </summary>
    [Serializable]
    public class ParameterLevelValue
    {
        public ParameterType Type;
        public ParameterConfig Config;
    }
}
