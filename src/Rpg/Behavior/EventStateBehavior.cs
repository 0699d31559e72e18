
/*
 * On the server, the owner's bush changes and deaths choose the state, and StateChanged turns that
 * state into parameters, an effect and clear-event subscriptions. _Applied records whether the
 * parameters are on, so repeated switches to the same state add or remove nothing twice. Init
 * sends an owner that is already in a bush straight to Work, since no bush event would come for
 * it.
 */
namespace Rpg.Behavior
{
    /// <summary>
    /// Works while the owner is in a bush: entering switches it to Work, which adds its
    /// parameters (Invisibility, say) and effect on every peer; leaving, dying or a cleared
    /// parameter (a used skill clears Invisibility) switches it back to Standby. The server
    /// decides.
    /// </summary>
    public class EventStateBehavior : StateBehavior
    {
        private readonly EventStateBehaviorConfig _EventStateConfig;
        /// <summary>
        /// True from AddParameters until the matching RemoveParameters; OnLevelUpdated and
        /// StateChanged decide by it.
        /// </summary>
        private bool _Applied;

        public EventStateBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _EventStateConfig = config as EventStateBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
            {
                _Owner.BushEnterLeaveEvent += BushEnterLeaveHandler;
                _Owner.OnKilled += KilledHandler;
                // A BushID of 0 means no bush, as in BushEnterLeaveHandler.
                if(_Owner.BushID != 0)
                    Server_ChangeState(BehaviorState.Work);
            }
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            // Refreshes values for the new level only while they are applied; in Standby nothing
            // of this behavior is on the owner.
            if(_Applied)
                ModifyParameters(_Owner);
        }

        private void BushEnterLeaveHandler(byte bushID)
        {
            // A dead owner entering a bush stays in Standby.
            Server_ChangeState(bushID != 0 && !_Owner.IsDead ? BehaviorState.Work : BehaviorState.Standby);
        }

        private void KilledHandler(Entity victim, Entity killer)
        {
            Server_ChangeState(BehaviorState.Standby);
        }

        private void ClearHandler(ParameterType type)
        {
            Server_ChangeState(BehaviorState.Standby);
        }

        /// <summary>
        /// Empty: the state follows events only, not use.
        /// </summary>
        public override void Server_Use()
        {
        }

        protected override void StateChanged()
        {
            bool work = State == BehaviorState.Work;
            if(work == _Applied)
                return;
            _Applied = work;
            // Subscribes to the ClearEvent of each present parameter on Work and drops it on
            // Standby, so that clearing any of them ends Work. Types the owner has no modifier for
            // are skipped.
            for(int p = 0; p < _Parameters.Length; p++)
            {
                ParameterModifier parameter = _Owner.GetParameter(_Parameters[p].Type);
                if(parameter == null)
                    continue;
                if(work)
                    parameter.ClearEvent += ClearHandler;
                else
                    parameter.ClearEvent -= ClearHandler;
            }
            if(work)
            {
                AddParameters(_Owner);
                _Owner.AddEffect(_EventStateConfig.EffectName, _Owner.transform, true, this);
            }
            else
            {
                RemoveParameters(_Owner);
                _Owner.RemoveEffect(_EventStateConfig.EffectName, this);
            }
        }

        public override void Destroy()
        {
            if(World.IsServer)
            {
                _Owner.BushEnterLeaveEvent -= BushEnterLeaveHandler;
                _Owner.OnKilled -= KilledHandler;
            }

            base.Destroy();
        }
    }
}
