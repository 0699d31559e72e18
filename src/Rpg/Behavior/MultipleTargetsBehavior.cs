/*
 * Lets a temporary behavior spread its owner's weapon hits to nearby entities: Server_Use installs
 * a target-modifying delegate on the weapon, and Deactivate removes it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rpg.Behavior
{
    public class MultipleTargetsBehavior : TemporaryBehavior
    {
        private readonly MultipleTargetsBehaviorConfig _MultipleTargetsConfig;

        public MultipleTargetsBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _MultipleTargetsConfig = config as MultipleTargetsBehaviorConfig;
        }

        public override void Server_Use()
        {
            // The owner is cast to Unit to reach its weapon, so on the server the owner has to be
            // a Unit.
            if(World.IsServer)
                (_Owner as Unit).Weapon.SetModifyTargetDelegate(OnModifyTarget);
            base.Server_Use();
        }

        /// <summary>
        /// Takes the first target as the centre, gathers entities within the level-scaled radius,
        /// and appends each one that passes the owner's target-type check, except the centre
        /// itself. The list must already hold at least one target.
        /// </summary>
        void OnModifyTarget(ref List<Entity> targets)
        {
            var target = targets[0];
            var radius = _MultipleTargetsConfig.Radius.GetValue(_Container.Level);
            var entities = World.Instance.GetEntities(target.Position, radius);
            for(int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                if(entity != target && EntityHelper.CheckTargetType(_Owner, entity, _MultipleTargetsConfig.TargetType))
                    targets.Add(entity);
            }
        }

        protected override void Deactivate()
        {
            if(World.IsServer)
                (_Owner as Unit).Weapon.RemoveModifyTargetDelegate();
            base.Deactivate();
        }

        public MultipleTargetsBehaviorConfig MultipleTargetsConfig { get { return _MultipleTargetsConfig; } }
    }
}
