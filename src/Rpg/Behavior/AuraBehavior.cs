using System.Collections.Generic;
using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Gives its parameters and child containers to the entities within a radius of its owner.
    /// The server watches the radius with a trigger and tells every peer, by RPC, which entity
    /// enters or leaves; each peer keeps its own list of the entities it has applied to.
    /// </summary>
    public class AuraBehavior : Behavior
    {
        private readonly AuraBehaviorConfig _AuraConfig;
        private readonly List<Entity> _Entities = new List<Entity>();
        private EntityTrigger _Trigger;

        public AuraBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _AuraConfig = config as AuraBehaviorConfig;
        }

        public string PicureName
        {
            get { return _AuraConfig.PictureName; }
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer)
                _Trigger = _Owner.AddEntityTrigger(_Container.GetValue(_AuraConfig.Radius), EnterHandler, ExitHandler);
        }

        private void EnterHandler(Entity entity)
        {
            if(_Entities.Contains(entity) || !EntityHelper.CanApply(_Owner, entity, _AuraConfig.EntityTypes, _AuraConfig.TargetType))
                return;
            _Owner.NetView.RPC("RPC_ApplyBehaviourToEntity", PhotonTargets.All, (byte)Index, entity.NetView.viewID);
        }

        private void ExitHandler(Entity entity)
        {
            if(!_Entities.Contains(entity))
                return;
            _Owner.NetView.RPC("RPC_RemoveBehaviourFromEntity", PhotonTargets.All, (byte)Index, entity.NetView.viewID);
        }

        public override void ApplyToEntity(int viewID)
        {
            Entity entity = GetEntity(viewID);
            if(entity == null || _Entities.Contains(entity))
                return;
            _Entities.Add(entity);
            AddParameters(entity);
            AddChildBehavoirContainers(entity);
            entity.AddAura(this);
        }

        public override void RemoveFromEntity(int viewID)
        {
            Entity entity = GetEntity(viewID);
            if(entity == null || !_Entities.Remove(entity))
                return;
            Detach(entity);
        }

        private void Detach(Entity entity)
        {
            RemoveParameters(entity);
            for(int c = _ChildBehaviorContainers.Count - 1; c >= 0; c--)
            {
                if(_ChildBehaviorContainers[c].Owner == entity)
                {
                    _ChildBehaviorContainers[c].Destroy();
                    _ChildBehaviorContainers.RemoveAt(c);
                }
            }
            entity.RemoveAura(this);
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            if(_Trigger != null)
                _Trigger.GetComponent<SphereCollider>().radius = _Container.GetValue(_AuraConfig.Radius);
            for(int i = 0; i < _Entities.Count; i++)
            {
                ModifyParameters(_Entities[i]);
                UpdateChildBehavoirContainers(_Entities[i]);
            }
        }

        /// <summary>
        /// Runs on every peer, so each one takes the aura off the entities it applied it to.
        /// </summary>
        public override void Destroy()
        {
            if(_Trigger != null)
                Object.Destroy(_Trigger.gameObject);
            _Trigger = null;
            for(int i = 0; i < _Entities.Count; i++)
            {
                // A destroyed entity reads as null and has nothing left to remove.
                if(_Entities[i] != null)
                    Detach(_Entities[i]);
            }
            _Entities.Clear();

            base.Destroy();
        }
    }
}
