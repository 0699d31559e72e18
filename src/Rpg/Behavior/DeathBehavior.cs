
/*
 * On the server, Init hooks the owner's KilledEvent and Destroy unhooks it, so the subscription
 * lasts as long as the behavior does. Each kill then hands the configured buffs to a living killer
 * through the base AddBuffs.
 */
namespace Rpg.Behavior
{
    /// <summary>
    /// When the owner is killed, gives KillerBuffs, each with its probability, to the killer.
    /// Server only.
    /// </summary>
    public class DeathBehavior : Behavior
    {
        private readonly DeathBehaviorConfig _DeathConfig;

        public DeathBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _DeathConfig = config as DeathBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            // Clients never subscribe, so the handler runs only where World.IsServer holds.
            // Destroy checks the same flag so that it removes exactly what Init added.
            if(World.IsServer)
                _Owner.KilledEvent += KilledHandler;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void KilledHandler(Entity killer)
        {
            if(killer != null && !killer.IsDead)
                AddBuffs(killer, _DeathConfig.KillerBuffs);
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.KilledEvent -= KilledHandler;

            base.Destroy();
        }
    }
}
