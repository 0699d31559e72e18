
namespace Rpg.Behavior
{
    /// <summary>
    /// Each kill of the owner takes Value seconds off the cooldowns of its active skills; with
    /// ReduceAtWork also off the cooldown of a skill still working. Server only.
    /// </summary>
    public class ReduceCooldownBehavior : Behavior
    {
        private readonly ReduceCooldownBehaviorConfig _ReduceCooldownConfig;

        public ReduceCooldownBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _ReduceCooldownConfig = config as ReduceCooldownBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
                _Owner.OnMadeKill += MadeKillHandler;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void MadeKillHandler(Entity victim)
        {
            float value = _Container.GetValue(_ReduceCooldownConfig.Value);
            var skills = _Owner.Skills.ActiveSkills;
            for(int i = 0; i < skills.Count; i++)
                skills[i].ActivatableBehavior.ReduceCooldown(_ReduceCooldownConfig.ReduceAtWork, value);
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.OnMadeKill -= MadeKillHandler;

            base.Destroy();
        }
    }
}
