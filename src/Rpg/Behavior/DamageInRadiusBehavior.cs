using System.Collections.Generic;
using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Every Period seconds while the owner lives, deals Damage of DamageType to the entities of
    /// TargetType and the listed types (all when empty) within Radius of the owner. Server only.
    /// </summary>
    public class DamageInRadiusBehavior : Behavior
    {
        private readonly DamageInRadiusBehaviorConfig _DamageInRadiusConfig;
        private float _Timer;

        public DamageInRadiusBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _DamageInRadiusConfig = config as DamageInRadiusBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            _Timer = _DamageInRadiusConfig.Period;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        public override void Server_Update(float deltaTime)
        {
            _Timer -= deltaTime;
            if(_Timer > 0)
                return;
            _Timer += _DamageInRadiusConfig.Period;
            if(!_Owner.IsDead)
                DealDamage();
        }

        private void DealDamage()
        {
            float amount = _Container.GetValue(_DamageInRadiusConfig.Damage);
            if(amount <= 0)
                return;
            List<Entity> entities = World.Instance.GetEntities(_Owner.Position, _Container.GetValue(_DamageInRadiusConfig.Radius));
            for(int i = 0; i < entities.Count; i++)
            {
                Entity entity = entities[i];
                if(entity == _Owner || entity.IsDead
                    || !EntityHelper.CanApply(_Owner, entity, _DamageInRadiusConfig.EntityTypes, _DamageInRadiusConfig.TargetType))
                    continue;
                // A damage object per target: ChangeHealth may scale it down for the shield.
                var damage = new Damage(_Owner);
                damage.Multiplier = 1;
                damage.Damages[(int)_DamageInRadiusConfig.DamageType].Amount = -amount;
                entity.ChangeHealth(damage);
            }
        }
    }
}
