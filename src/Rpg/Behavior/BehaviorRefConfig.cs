using System;
using System.Xml.Serialization;

namespace Rpg.Behavior
{
    /// <summary>
    /// A behavior of a container: the behavior config's name and the parameters it changes.
    /// </summary>
    [Serializable]
    public class BehaviorRefConfig
    {
        public string ID;
        public ParameterLevelValue[] Parameters;

        [XmlIgnore]
        public BehaviorConfig BehaviorConfig;
    }
}
