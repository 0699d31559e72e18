/*
 * Applies a per-second parameter modifier to its owner while in the Work state, and the modifier
 * grows each tick by a level-scaled amount. On the server, Init subscribes to the owner's death
 * and, for heroes, respawn, which switch the state to Standby and back to Work. StateChanged
 * attaches or removes the effect and parameters on each switch. Both the server and client updates
 * recompute the modifier, but only the server can stop near base or change health.
 */
using UnityEngine;
using Rpg.Behavior;

namespace Rpg.Behavior
{
    public class ModifyParameterBehavior : StateBehavior
    {
        private ModifyParameterBehaviorConfig _ModifyParameterBehaviorConfig;
        private int _WorkTime;
        private float _LastUpdateTime;

        public ModifyParameterBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _ModifyParameterBehaviorConfig = config as ModifyParameterBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);
            _WorkTime = 0;
            // Starting one second back puts the last update in an earlier whole second (when
            // Time.time is at least one), so the first Work tick is not throttled.
            _LastUpdateTime = Time.time - 1;

            if(World.IsServer)
            {
                _Owner.OnKilled += KilledHandler;
                if(_Owner.Type == EntityType.Hero)
                    (_Owner as Hero).RespawnedEvent += RespawnHandler;

                Server_ChangeState(BehaviorState.Work);
            }
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void RespawnHandler(Hero hero)
        {
            Server_ChangeState(BehaviorState.Work);
        }

        private void KilledHandler(Entity victim, Entity killer)
        {
            Server_ChangeState(BehaviorState.Standby);
        }

        public override void Destroy()
        {
            if(World.IsServer)
            {
                Server_ChangeState(BehaviorState.Standby);
                _Owner.OnKilled -= KilledHandler;
                if(_Owner.Type == EntityType.Hero)
                    (_Owner as Hero).RespawnedEvent -= RespawnHandler;
            }

            _WorkTime = 0;
            base.Destroy();
        }

        public override void Server_Update(float deltaTime)
        {
            base.Server_Update(deltaTime);

            UpdateValues(_Owner);
        }

        public override void Client_Update(float deltaTime)
        {
            base.Client_Update(deltaTime);

            UpdateValues(_Owner);
        }

        protected void UpdateValues(Entity entity)
        {
            // Runs at most one tick per whole second: a call in the same truncated second as the
            // last tick is skipped, so at times 4.2 and 4.9 only the first one runs.
            if(State != BehaviorState.Work || (int)_LastUpdateTime == (int)Time.time)
                return;

            var hpMod = 0f;
            for(int i = 0; i < _Parameters.Length; i++)
            {
                var parameter = entity.GetParameter(_Parameters[i].Type);
                if(parameter != null)
                {
                    // The value grows linearly with ticks worked: with a container value of 5 and
                    // PerSecond giving 2 at this level, tick 0 yields 5 and tick 3 yields 11.
                    var value = _Container.GetValue(_Parameters[i].Config) + GetTimeValue(_WorkTime);
                    parameter.Modify(this, _Parameters[i].Config.Modifier, value);
                    // The values of every parameter the owner actually has are summed and later
                    // dealt as health loss.
                    hpMod += value;
                }
            }

            _WorkTime++;
            _LastUpdateTime = Time.time;

            if(World.IsServer)
            {
                if(!AllowContinue())
                    Server_ChangeState(BehaviorState.Standby);
                else if(hpMod != 0)
                {
                    if(_Owner.Type == EntityType.Hero)
                        World.Instance.SpawnDamageEffect(_Initiator, _Owner, -hpMod, false);
                    // Health changes by the negated sum, so a sum of 5 removes 5 health, credited
                    // to the initiator.
                    _Owner.ChangeHealth(_Initiator, -hpMod);
                }
            }
        }

        float GetTimeValue(int time)
        {
            return _ModifyParameterBehaviorConfig.PerSecond.GetValue(_Container.Level) * time;
        }

        public override void Server_Use()
        {
        }

        protected override void StateChanged()
        {
            // Entering Work shows the effect and attaches the parameters, and Standby undoes both,
            // so the two are added and removed in pairs.
            switch(State)
            {
                case BehaviorState.Work:
                    _Owner.AddEffect(_ModifyParameterBehaviorConfig.EffectName, _Owner.transform, true, this);
                    AddParameters(_Owner, int.MinValue);
                    break;
                case BehaviorState.Standby:
                    RemoveParameters(_Owner);
                    _Owner.RemoveEffect(_ModifyParameterBehaviorConfig.EffectName, this);
                    break;
            }
        }

        private bool AllowContinue()
        {
            // Without StopNearBase the work never stops here; with it, only a hero that is near
            // its base stops.
            if(!_ModifyParameterBehaviorConfig.StopNearBase)
                return true;

            return _Owner.Type != EntityType.Hero || !(_Owner as Hero).NearBase;
        }
    }
}
