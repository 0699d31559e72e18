
/*
 * On the server, Init subscribes to the owner's OnMadeKill and Destroy unsubscribes. Each kill
 * heals the owner by the Health formula at the container's current level.
 */
namespace Rpg.Behavior
{
    /// <summary>
    /// Heals the owner by Health for each kill it makes. Server only.
    /// </summary>
    public class LifeForKillBehavior : Behavior
    {
        private readonly LifeForKillBehaviorConfig _LifeForKillConfig;

        public LifeForKillBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _LifeForKillConfig = config as LifeForKillBehaviorConfig;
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
            // Read at each kill, so level changes take effect without OnLevelUpdated doing
            // anything.
            float health = _Container.GetValue(_LifeForKillConfig.Health);
            // A dead owner, or a zero or negative value, gets no heal and no effect.
            if(_Owner.IsDead || health <= 0)
                return;
            _Owner.AddHealth(_Owner, health);
            // Only Unit owners spawn the health effect; other entities are healed without one.
            if(_Owner is Unit)
                World.Instance.SpawnHealthEffect(_Owner as Unit, _Owner, health);
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.OnMadeKill -= MadeKillHandler;

            base.Destroy();
        }
    }
}
