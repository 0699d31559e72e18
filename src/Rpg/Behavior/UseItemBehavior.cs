using System.Collections.Generic;
using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// When the owner uses one of the listed items, gives TargetBuffs, each with its probability,
    /// to the target, or to every entity within Radius of the point for an item used on an area.
    /// The buffs' own target rules pick who takes them. Server only.
    /// </summary>
    public class UseItemBehavior : Behavior
    {
        private readonly UseItemBehaviorConfig _UseItemConfig;

        public UseItemBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _UseItemConfig = config as UseItemBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
            {
                _Owner.UseItemOnTargetEvent += UseItemOnTargetHandler;
                _Owner.UseItemOnAreaEvent += UseItemOnAreaHandler;
            }
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void UseItemOnTargetHandler(Entity user, string item, Entity target)
        {
            if(System.Array.IndexOf(_UseItemConfig.Items, item) >= 0)
                AddBuffs(target, _UseItemConfig.TargetBuffs);
        }

        private void UseItemOnAreaHandler(Entity user, string item, Vector3 point)
        {
            if(System.Array.IndexOf(_UseItemConfig.Items, item) < 0)
                return;
            List<Entity> entities = World.Instance.GetEntities(point, _Container.GetValue(_UseItemConfig.Radius));
            for(int i = 0; i < entities.Count; i++)
                AddBuffs(entities[i], _UseItemConfig.TargetBuffs);
        }

        public override void Destroy()
        {
            if(World.IsServer)
            {
                _Owner.UseItemOnTargetEvent -= UseItemOnTargetHandler;
                _Owner.UseItemOnAreaEvent -= UseItemOnAreaHandler;
            }

            base.Destroy();
        }
    }
}
