
namespace Rpg.Behavior
{
    /// <summary>
    /// Lifesteal: heals the owner by Fraction of the health damage it deals. Server only.
    /// </summary>
    public class LifeForDamageBehavior : Behavior
    {
        private readonly LifeForDamageBehaviorConfig _LifeForDamageConfig;

        public LifeForDamageBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _LifeForDamageConfig = config as LifeForDamageBehaviorConfig;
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

        /// <summary>
        /// The damage comes negative; the part the victim's shield took does not count.
        /// </summary>
        private void MadeDamageHandler(Entity victim, float damage, float shieldDamage)
        {
            float health = -damage * _Container.GetValue(_LifeForDamageConfig.Fraction);
            if(_Owner.IsDead || health <= 0)
                return;
            _Owner.AddHealth(_Owner, health);
            if(_Owner is Unit)
                World.Instance.SpawnHealthEffect(_Owner as Unit, _Owner, health);
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.OnMadeDamage -= MadeDamageHandler;

            base.Destroy();
        }
    }
}
