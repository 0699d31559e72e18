/*
 * Server_Use checks that the behavior is in Standby, runs Client_Use to start the cooldown and
 * effect, then heals the nearby entities. The server counts the cooldown down and returns to
 * Standby at zero. Client_Update only counts the timer and leaves State unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Activatable one-shot heal: on use, the server heals by Health the owner and its allies of
    /// the listed types within Radius; then the behavior cools down (Standby -> Cooldown ->
    /// Standby, no Work).
    /// </summary>
    public class MassHealBehavior : ActivatableBehavior
    {
        private readonly MassHealBehaviorConfig _MassHealConfig;

        public MassHealBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _MassHealConfig = config as MassHealBehaviorConfig;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        public override void Server_Use()
        {
            // A second use during Cooldown is refused with a warning and heals nothing.
            if(State != BehaviorState.Standby)
            {
                Debug.LogWarning("Behavior can not be used now " + Name + " " + State);
                return;
            }

            Client_Use();
            Heal();
        }

        public override void Client_Use()
        {
            base.Client_Use();

            _StartTime = Time.time;
            // Only skill containers recompute the cooldown, from the initiator's SkillCooldown
            // parameter, passing it the Cooldown formula's value. Other containers keep the
            // _CooldownTime they already hold.
            if(_Container.ContainerType == BehaviorContainerType.Skill)
                _CooldownTime = _Initiator.GetParameterValue(ParameterType.SkillCooldown, _Container.GetValue(_MassHealConfig.Cooldown));
            _CooldownTimer = _CooldownTime;
            _Owner.AddEffect(_MassHealConfig.EffectName, _Owner.transform, true);

            State = BehaviorState.Cooldown;
        }

        private void Heal()
        {
            float health = _Container.GetValue(_MassHealConfig.Health);
            // Skips the area query when there is nothing to heal.
            if(health <= 0)
                return;
            List<Entity> entities = World.Instance.GetEntities(_Owner.Position, _Container.GetValue(_MassHealConfig.Radius));
            for(int i = 0; i < entities.Count; i++)
            {
                Entity entity = entities[i];
                // Skips dead entities and those that EntityHelper.CanApply rejects for
                // TargetType.Ally and the listed EntityTypes.
                if(entity.IsDead || !EntityHelper.CanApply(_Owner, entity, _MassHealConfig.EntityTypes, TargetType.Ally, true))
                    continue;
                entity.AddHealth(_Owner, health);
                if(_Owner is Unit)
                    World.Instance.SpawnHealthEffect(_Owner as Unit, entity, health);
            }
        }

        public override void Server_Update(float deltaTime)
        {
            if(State == BehaviorState.Cooldown)
            {
                // Max clamps the timer at 0 so the == 0 check is exact: 0.01 left with a 0.02
                // delta gives 0, not -0.01, and the state returns to Standby on that tick.
                _CooldownTimer = Mathf.Max(_CooldownTimer - deltaTime, 0);
                if(_CooldownTimer == 0)
                    State = BehaviorState.Standby;
            }
        }

        public override void Client_Update(float deltaTime)
        {
            if(State == BehaviorState.Cooldown)
                _CooldownTimer = Mathf.Max(_CooldownTimer - deltaTime, 0);
        }
    }
}
