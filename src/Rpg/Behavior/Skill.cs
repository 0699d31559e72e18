
namespace Rpg.Behavior
{
    /// <summary>
    /// A behavior container created from a skill config. Skills are looked up by the skill id,
    /// so ID hides the container id of the base class.
    /// </summary>
    public class Skill : BehaviorContainer
    {
        private SkillConfig _SkillConfig;
        public SkillConfig SkillConfig
        {
            get { return _SkillConfig; }
        }

        public new string ID
        {
            get { return _SkillConfig.ID; }
        }

        public bool InheritInitiatorLevel
        {
            get { return _SkillConfig.InheritInitiatorLevel; }
        }

        public Skill(Entity initiator, SkillConfig config, BehaviorContainerType containerType, int level)
            : base(initiator, config.BehaviorContainerConfig, containerType, level)
        {
            _SkillConfig = config;
        }
    }
}
