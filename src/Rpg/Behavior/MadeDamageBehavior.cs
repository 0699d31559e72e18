
namespace Rpg.Behavior
{
    /// <summary>
    /// Each time the owner deals damage, gives OwnerBuffs to the owner and TargetBuffs to the
    /// victim, each with its probability. Server only.
    /// </summary>
    public class MadeDamageBehavior : Behavior
    {
        private readonly MadeDamageBehaviorConfig _MadeDamageConfig;

        public MadeDamageBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _MadeDamageConfig = config as MadeDamageBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
                _Owner.OnMadeDamage += MadeDamageHandler;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void MadeDamageHandler(Entity victim, float damage, float shieldDamage)
        {
            AddBuffs(_Owner, _MadeDamageConfig.OwnerBuffs);
            // The handler runs before the victim's death is handled.
            if(!victim.IsDead)
                AddBuffs(victim, _MadeDamageConfig.TargetBuffs);
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.OnMadeDamage -= MadeDamageHandler;

            base.Destroy();
        }
    }
}
