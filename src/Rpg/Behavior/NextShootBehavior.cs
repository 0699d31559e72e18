/*
 * Arms a one-shot enhancement for the owner's next qualifying bullet hit, then runs a cooldown.
 * Using it moves Standby to Work and calls Activate, which on the server listens for the weapon's
 * before-hit event. The first hit on a matching entity type swaps that listener for the after-hit
 * one and applies parameters and buffs. The after-hit event then calls Deactivate, entering
 * Cooldown. StateChanged clears the effect and any added parameters on entering Cooldown, and the
 * server update returns to Standby when the timer reaches zero.
 */
using UnityEngine;
using Rpg.Behavior;

namespace Rpg.Behavior
{
	public class NextShootBehavior : ActivatableBehavior
	{
        private readonly NextShootBehaviorConfig _NextShootConfig;
        private bool _ParametersModified;

		public NextShootBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _NextShootConfig = config as NextShootBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
                _Owner.OnKilled += OnOwnerKilled;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        public override void Server_Use()
        {
            // Only a Standby behavior can be used; one that is working or cooling down just logs a
            // warning.
            if(State != BehaviorState.Standby)
            {
                Debug.LogWarning("Behavior can not be canceled " + Name);
                return;
            }

            Client_Use();
        }

        public override void Client_Use()
        {
            base.Client_Use();

            State = BehaviorState.Work;

            // Only skills get a cooldown.
            if(_Container.ContainerType == BehaviorContainerType.Skill)
                _CooldownTime = _Initiator.GetParameterValue(ParameterType.SkillCooldown, _Container.GetValue(_NextShootConfig.Cooldown));
            _CooldownTimer = _CooldownTime;

            Activate();
        }

        protected virtual void Activate()
        {
            _Owner.AddEffect(_NextShootConfig.EffectName, _Owner.transform, true, this);

            if(!(_Owner is Unit))
            {
                Debug.LogError(_Config.Name + " guid: " + GUID + " Activate " + _Owner.name + " has'n weapon!");
                return;
            }

            _StartTime = Time.time;

            if(World.IsServer)
                (_Owner as Unit).Weapon.BeforBulletHitEvent += BeforBulletHitHandler;

            // With ApplyImmediatly the parameters go on at activation instead of at the hit, and
            // the flag records that they must be removed later.
            if(_NextShootConfig.ApplyImmediatly)
            {
                _ParametersModified = true;
                AddParameters(_Owner, int.MinValue);
            }
        }

        void BeforBulletHitHandler(Entity victim)
        {
            // Hits on entity types that don't match leave the behavior armed for a later hit. A
            // match unsubscribes from before-hit, so only one hit is enhanced, and then waits for
            // the after-hit event.
            if(!EntityHelper.CheckEntityType(victim, _NextShootConfig.EntityTypes))
                return;

            (_Owner as Unit).Weapon.BeforBulletHitEvent -= BeforBulletHitHandler;
            (_Owner as Unit).Weapon.AfterBulletHitEvent += AfterBulletHitHandler;

            if(!_NextShootConfig.ApplyImmediatly)
            {
                _ParametersModified = true;
                AddParameters(_Owner, int.MinValue);
            }

            AddBuffs(_Owner, _NextShootConfig.OwnerBuffs);
            AddBuffs(victim, _NextShootConfig.TargetBuffs);
        }

        void AfterBulletHitHandler(Entity victim)
        {
            (_Owner as Unit).Weapon.AfterBulletHitEvent -= AfterBulletHitHandler;
            Deactivate();
        }

        public override void Server_Update(float deltaTime)
        {
            switch(State)
            {
                case BehaviorState.Standby:
                    break;

                case BehaviorState.Work:
                    break;

                case BehaviorState.Cooldown:
                    // Only the server moves Cooldown back to Standby once the clamped timer
                    // reaches zero; the client update just counts down.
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
                case BehaviorState.Cooldown:
                    _CooldownTimer = Mathf.Max(_CooldownTimer - deltaTime, 0);
                    break;
            }
        }

        #region State Behaviour

        protected override void StateChanged()
        {
            base.StateChanged();

            switch(State)
            {
                case BehaviorState.Cooldown:
                    _Owner.RemoveEffect(_NextShootConfig.EffectName, this);
                    // Parameters are removed only if they were added, whichever of the two paths
                    // added them.
                    if(_ParametersModified)
                    {
                        RemoveParameters(_Owner);
                        _ParametersModified = false;
                    }
                    break;
            }
        }

        protected virtual void Deactivate()
        {
            // Cooldown is set first, so the StateChanged cleanup runs even when the owner has no
            // weapon.
            State = BehaviorState.Cooldown;

            if(!(_Owner is Unit))
            {
                Debug.LogError(_Config.Name + " Deactivate " + _Owner.name + " has'n weapon!");
                return;
            }
            if(World.IsServer)
            {
                (_Owner as Unit).Weapon.BeforBulletHitEvent -= BeforBulletHitHandler;
                (_Owner as Unit).Weapon.AfterBulletHitEvent -= AfterBulletHitHandler;
            }
        }

        #endregion State Behaviour

        void OnOwnerKilled(Entity victim, Entity killer)
        {
            // Death cancels an active enhancement and skips any remaining cooldown, leaving the
            // behavior ready in Standby.
            if(State == BehaviorState.Work)
                Deactivate();
            _CooldownTimer = 0;
            State = BehaviorState.Standby;
        }

        public override void Destroy()
        {
            if(World.IsServer)
                _Owner.OnKilled -= OnOwnerKilled;

            // An active enhancement is deactivated so that its effect, parameters and weapon
            // listeners are released before teardown.
            if(State == BehaviorState.Work)
                Deactivate();
            _CooldownTimer = 0;

            base.Destroy();
        }
    }
}
