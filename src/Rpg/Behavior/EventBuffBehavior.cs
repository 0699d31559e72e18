
/*
 * On the server, Init subscribes to the owner's TakenDamageEvent and Destroy unsubscribes. Every
 * hit then hands OwnerBuffs to the owner and AttackerBuffs to the attacker through the base
 * AddBuffs.
 */
namespace Rpg.Behavior
{
    /// <summary>
    /// When the owner takes damage, gives OwnerBuffs to the owner and AttackerBuffs to the
    /// attacker, each with its probability. Server only.
    /// </summary>
    public class EventBuffBehavior : Behavior
    {
        private readonly EventBuffBehaviorConfig _EventBuffConfig;

        public EventBuffBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _EventBuffConfig = config as EventBuffBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
                _Owner.TakenDamageEvent += TakenDamageHandler;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        /// <summary>
        /// The two sides are checked separately: a dead owner still lets a living attacker get its
        /// buffs, and a null attacker only skips the second set.
        /// </summary>
        private void TakenDamageHandler(Entity attacker, float damage, float shieldDamage, bool critical)
        {
            if(!_Owner.IsDead)
                AddBuffs(_Owner, _EventBuffConfig.OwnerBuffs);
            if(attacker != null && !attacker.IsDead)
                AddBuffs(attacker, _EventBuffConfig.AttackerBuffs);
        }

        public override void Destroy()
        {
            // Uses the same IsServer check as Init, so that only a subscription that was actually
            // made is removed.
            if(World.IsServer)
                _Owner.TakenDamageEvent -= TakenDamageHandler;

            base.Destroy();
        }
    }
}
