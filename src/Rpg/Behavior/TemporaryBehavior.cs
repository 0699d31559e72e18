using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Activatable behavior that works for a while and then cools down: Standby -> Work (duration)
    /// -> Cooldown -> Standby. While in Work its parameters, effect and child containers are on the
    /// owner. Only the server ends Work and Cooldown; clients follow its state RPCs.
    /// </summary>
    public class TemporaryBehavior : ActivatableBehavior
    {
        private readonly TemporaryBehaviorConfig _TemporaryConfig;
        protected float _WorkingTime;
        protected float _WorkingTimer;
        private bool _Applied;

        public TemporaryBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _TemporaryConfig = config as TemporaryBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
                _Owner.OnKilled += OnOwnerKilled;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            if(_Applied)
            {
                ModifyParameters(_Owner);
                UpdateChildBehavoirContainers(_Owner);
            }
        }

        public override void Server_Use()
        {
            // Buffs call this on every peer, so each one starts its own copy here.
            if(State != BehaviorState.Standby)
            {
                Debug.LogWarning("Behavior can not be used now " + Name + " " + State);
                return;
            }

            Client_Use();
        }

        public override void Client_Use()
        {
            base.Client_Use();

            State = BehaviorState.Work;

            _WorkingTime = GetInitiatorValue(ParameterType.SkillDuration, _Container.GetValue(_TemporaryConfig.Duration));
            _WorkingTimer = _WorkingTime;
            // Only skills cool down; a buff ends when it leaves Work.
            if(_Container.ContainerType == BehaviorContainerType.Skill)
                _CooldownTime = GetInitiatorValue(ParameterType.SkillCooldown, _Container.GetValue(_TemporaryConfig.Cooldown));
            _CooldownTimer = _CooldownTime;
            _StartTime = Time.time;

            _Applied = true;
            AddParameters(_Owner);
            SubscribeClear(true);
            _Owner.AddEffect(_TemporaryConfig.EffectName, _Owner.transform, true, this);
            AddChildBehavoirContainers(_Owner);
        }

        /// <summary>
        /// A dead initiator arrives as null, and only heroes carry the skill parameters; the
        /// config value is used as it is then.
        /// </summary>
        private float GetInitiatorValue(ParameterType type, float value)
        {
            if(_Initiator == null || !_Initiator.HasParameter(type))
                return value;
            return _Initiator.GetParameterValue(type, value);
        }

        public override void Server_Update(float deltaTime)
        {
            switch(State)
            {
                case BehaviorState.Work:
                    _WorkingTimer = Mathf.Max(_WorkingTimer - deltaTime, 0);
                    if(_WorkingTimer == 0)
                        Deactivate();
                    break;

                case BehaviorState.Cooldown:
                    _CooldownTimer = Mathf.Max(_CooldownTimer - deltaTime, 0);
                    if(_CooldownTimer == 0)
                        State = BehaviorState.Standby;
                    break;
            }
        }

        public override void Client_Update(float deltaTime)
        {
            switch(State)
            {
                case BehaviorState.Work:
                    _WorkingTimer = Mathf.Max(_WorkingTimer - deltaTime, 0);
                    break;

                case BehaviorState.Cooldown:
                    _CooldownTimer = Mathf.Max(_CooldownTimer - deltaTime, 0);
                    break;
            }
        }

        /// <summary>
        /// Clients leave Work through the server's state RPC, so the cleanup runs here, on every
        /// peer.
        /// </summary>
        protected override void StateChanged()
        {
            base.StateChanged();

            if(State != BehaviorState.Work && _Applied)
            {
                _Applied = false;
                SubscribeClear(false);
                RemoveParameters(_Owner);
                _Owner.RemoveEffect(_TemporaryConfig.EffectName, this);
                RemoveChildBehavoirContainersAll();
            }
        }

        protected virtual void Deactivate()
        {
            State = BehaviorState.Cooldown;
        }

        /// <summary>
        /// A parameter cleared on request (Invisibility when another skill is used) ends the work.
        /// </summary>
        private void ClearHandler(ParameterType type)
        {
            if(State == BehaviorState.Work)
                Deactivate();
        }

        private void SubscribeClear(bool subscribe)
        {
            for(int p = 0; p < _Parameters.Length; p++)
            {
                ParameterModifier parameter = _Owner.GetParameter(_Parameters[p].Type);
                if(parameter == null)
                    continue;
                if(subscribe)
                    parameter.ClearEvent += ClearHandler;
                else
                    parameter.ClearEvent -= ClearHandler;
            }
        }

        void OnOwnerKilled(Entity victim, Entity killer)
        {
            if(State == BehaviorState.Work)
                Deactivate();
            _CooldownTimer = 0;
            State = BehaviorState.Standby;
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.OnKilled -= OnOwnerKilled;

            if(State == BehaviorState.Work)
                Deactivate();
            _CooldownTimer = 0;

            base.Destroy();
        }

        public float WorkingTimer { get { return _WorkingTimer; } }

        /// <summary>
        /// Remaining share of the work, from 1 at the start to 0 at the end.
        /// </summary>
        public float RelativeTime { get { return _WorkingTime > 0 ? _WorkingTimer / _WorkingTime : 0; } }
    }
}
