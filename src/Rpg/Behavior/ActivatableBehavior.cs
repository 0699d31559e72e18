/*
 * Base for behaviors used on command, tracking a state and cooldown values. Setting State first
 * calls StateChanged for subclasses, then StateChangedEvent subscribers. On the server, any change
 * to a state other than Work is also sent to other clients by RPC. Subclasses implement
 * Server_Use, while Client_Use only logs a warning when the state is not Standby.
 */
using System;
using UnityEngine;

namespace Rpg.Behavior 
{
    public abstract class ActivatableBehavior : Behavior, IStateBehavior
    {
        protected float _StartTime;
        protected float _CooldownTimer;
        protected float _CooldownTime;

        private BehaviorState _State;

        public event Action<IStateBehavior> StateChangedEvent;
		public event Action<IStateBehavior, int> CountChangedEvent;

        public ActivatableBehavior( Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters )
            : base( initiator, container, config, parameters )
        {
            // Behaviors begin in Standby, the state Client_Use expects.
            this._State = BehaviorState.Standby;
        }

        public virtual void Client_Use()
        {
            if( _State != BehaviorState.Standby )
            {
                UnityEngine.Debug.LogWarning( this.Name + " incorrect state " + _State + " must be " + BehaviorState.Standby ); 
            }
        }
        
        public abstract void Server_Use();

        public BehaviorState State
        {
            get { return this._State; }
            set
            {
                // Assigning the current state returns early, so no RPC or event fires.
                if( this._State == value ) return;
                this._State = value;

                if( World.IsServer && _State != BehaviorState.Work )
                {
                    _Owner.NetView.RPC( "RPC_BehaviourState", PhotonTargets.Others, (byte)Index, (byte)_State );
                }

                StateChanged();

                if( this.StateChangedEvent != null )
                    this.StateChangedEvent( this );
            }
        }

		public void ReduceCooldown( bool reduceAtWork, float value )
		{
			// Cooldown is reduced only in the Cooldown state, unless reduceAtWork allows it in any
			// state.
			if( reduceAtWork || _State == BehaviorState.Cooldown )
			{
				// The timer is clamped at zero, so a timer of 3 reduced by 5 becomes 0, and no RPC
				// is sent in that case.
				_CooldownTimer = Mathf.Max( _CooldownTimer - value, 0 );
                if( _CooldownTimer > 0 )
				    _Owner.NetView.RPC( "RPC_BehaviourCooldown", PhotonTargets.Others, (byte)Index, _CooldownTimer );
			}
		}

        protected virtual void StateChanged()
        {
        }

        public float StartTime { get { return _StartTime; } }

        public void SetCooldownTimer( float value )
        {
            _CooldownTimer = value;
        }

        public float CooldownTimer { get { return _CooldownTimer; } }

        public float CooldownTime { get { return _CooldownTime; } }

        /// <summary>
        /// This is always -1 here, and this class never raises CountChangedEvent.
        /// </summary>
        public int Count { get { return -1; } }

        string IStateBehavior.Name
        {
            get { return this.Name; }
        }

        BehaviorType IStateBehavior.Type
        {
            get { return this.Type; }
        }

        BehaviorContainer IStateBehavior.Container
        {
            get { return this.Container; }
        }

    }
}
