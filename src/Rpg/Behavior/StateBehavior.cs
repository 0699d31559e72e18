/*
 * Base class for behaviors whose state and count are synchronized over the network.
 * Server_ChangeState and Server_ChangeCount leave the fields unchanged and only send RPCs to all
 * peers, addressed by the behavior's Index. The Client_ methods then store the value, call
 * StateChanged for state changes and raise the matching event. A new behavior starts in Standby
 * with a count of -1.
 */
using System;
using UnityEngine;

namespace Rpg.Behavior
{
    public abstract class StateBehavior : Behavior, IStateBehavior
    {
        public event Action<IStateBehavior> StateChangedEvent;
        public event Action<IStateBehavior, int> CountChangedEvent;

        protected int _Count = -1;
        private BehaviorState _State;

        public abstract void Server_Use();
        protected abstract void StateChanged();

        public StateBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters)
            : base(initiator, container, config, parameters)
        {
            _State = BehaviorState.Standby;
        }

        public void Client_ChangeState(BehaviorState state)
        {
            _State = state;
            StateChanged();
            if (StateChangedEvent != null)
            {
                StateChangedEvent(this);
            }
        }

        protected void Server_ChangeState(BehaviorState value)
        {
            // The RPC is skipped when the local state already matches. Because _State changes only
            // in Client_ChangeState, two calls made before the first RPC arrives both send.
            if (_State == value)
            {
                return;
            }
            _Owner.NetView.RPC("RPC_BehaviourState", PhotonTargets.All, (byte)Index, (byte)value);
        }

        public virtual void Client_ChangeCount(byte count)
        {
            // The byte widens to int, so after the first update the count lies between 0 and 255.
            _Count = count;
            if (CountChangedEvent != null)
            {
                CountChangedEvent(this, _Count);
            }
        }

        protected void Server_ChangeCount(byte count)
        {
            _Owner.NetView.RPC("RPC_BehaviourState_ChageCount", PhotonTargets.All, (byte)Index, count);
        }

        public BehaviorState State { get { return _State; } }

        /// <summary>
        /// Destroy broadcasts a return to Standby before the base cleanup; no RPC is sent if the
        /// behavior is already in Standby.
        /// </summary>
        public override void Destroy()
        {
            Server_ChangeState(BehaviorState.Standby);

            base.Destroy();
        }

        public int Count { get { return _Count; } }
        string IStateBehavior.Name { get { return Name; } }
        BehaviorType IStateBehavior.Type { get { return Type; } }
        Rpg.Behavior.BehaviorContainer IStateBehavior.Container { get { return Container; } }
    }
}
