/*
 * Abstract base for one effect that a BehaviorContainer creates from a BehaviorConfig and a set of
 * parameter values. The constructor only stores its inputs. Init later attaches the owner entity
 * and an index, and Destroy drops every reference it holds. Subclasses override the update and
 * apply or remove hooks, and they must implement OnLevelUpdated, which the container calls
 * whenever its level changes. The protected helpers push parameter values onto an entity's
 * ParameterModifier with this behavior as the source, roll and apply buffs, and build child
 * containers from the config's container list. Unless a level is passed in, these helpers use the
 * container's level.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rpg.Behavior
{
    public abstract class Behavior : IDObject
    {
        /// <summary>
        /// Copied from the config at construction, so Type stays readable after Destroy has nulled
        /// _Config.
        /// </summary>
        private BehaviorType _Type;
        public BehaviorType Type
        {
            get { return _Type; }
        }

        public string Name
        {
            get { return _Config.Name; }
        }

        /// <summary>
        /// The entity this behavior is attached to, set by Init. _Initiator is the entity that
        /// caused the behavior, and it is passed on to child containers and buffs.
        /// </summary>
        protected Entity _Owner;

        protected Entity _Initiator;

        /// <summary>
        /// Set by Init. BehaviorContainer.Init passes -1 when it initializes behaviors without
        /// adding them to the entity.
        /// </summary>
        private int _Index;

        protected BehaviorContainer _Container;

        /// <summary>
        /// Filled by AddChildBehavoirContainers and emptied by RemoveChildBehavoirContainersAll.
        /// </summary>
        protected List<BehaviorContainer> _ChildBehaviorContainers;

        protected BehaviorConfig _Config;

        protected ParameterLevelValue[] _Parameters;

        private bool _Destroyed;

        public bool Destroyed
        {
            get { return _Destroyed; }
            set { _Destroyed = value; }
        }

        /// <summary>
        /// True from construction until Destroy; no other shown code clears it.
        /// </summary>
        private bool _Valid = true;

        public bool Valid
        {
            get { return _Valid; }
        }

        /// <summary>
        /// BehaviorContainer.CreateBehavior builds behaviors through Activator.CreateInstance with
        /// these four arguments in this order, so every subclass needs a constructor with this
        /// signature.
        /// </summary>
        public Behavior(Entity initiator, BehaviorContainer container,
            BehaviorConfig config, ParameterLevelValue[] parameters)
        {
            _Initiator = initiator;
            _Container = container;
            _Config = config;
            _Type = config.Type;
            _Parameters = parameters;
            _ChildBehaviorContainers = new List<BehaviorContainer>();
        }

        public virtual void Init(Entity owner, int index)
        {
            _Owner = owner;
            _Index = index;
        }

        /// <summary>
        /// BehaviorContainer.Destroy only sets Destroyed and does not call this method, so a
        /// behavior keeps its references until this is called directly.
        /// </summary>
        public virtual void Destroy()
        {
            _Destroyed = true;
            _Config = null;
            _ChildBehaviorContainers = null;
            _Parameters = null;
            _Container = null;
            _Owner = null;
            _Index = 0;
            _Valid = false;
        }

        public virtual void Server_Update(float deltaTime)
        {
        }

        public virtual void Client_Update(float deltaTime)
        {
        }

        public virtual void ApplyToEntity(int viewID)
        {
        }

        public virtual void RemoveFromEntity(int viewID)
        {
        }

        /// <summary>
        /// Returns null when no PhotonView has this id. Otherwise returns the Entity component on
        /// that view's GameObject, which is also null if the component is absent.
        /// </summary>
        protected Entity GetEntity(int viewID)
        {
            var view = PhotonNetwork.networkingPeer.GetPhotonView(viewID);
            if (view == null)
            {
                return null;
            }
            return view.GetComponent<Entity>();
        }

        /// <summary>
        /// The default of int.MinValue means "use the container's level". Parameters the entity
        /// does not have are skipped. Each value is evaluated at the level and added with this
        /// behavior as the source key, which is the key RemoveParameters uses.
        /// </summary>
        protected void AddParameters(Entity entity, int level = int.MinValue)
        {
            if (level == int.MinValue)
            {
                level = _Container.Level;
            }
            for (int p = 0; p < _Parameters.Length; p++)
            {
                ParameterModifier parameter = entity.GetParameter(_Parameters[p].Type);
                if (parameter == null)
                {
                    continue;
                }
                float value = _Parameters[p].Config.GetValue(level);
                parameter.Add(this, _Parameters[p].Config.Modifier, value);
            }
        }

        /// <summary>
        /// Adds the parameters at the container's values scaled by factor: a relative value is a factor around 1,
        /// so its distance from 1 is scaled.
        /// </summary>
        protected void AddParametersScaled(Entity entity, float factor)
        {
            for (int p = 0; p < _Parameters.Length; p++)
            {
                ParameterModifier parameter = entity.GetParameter(_Parameters[p].Type);
                if (parameter == null)
                {
                    continue;
                }
                ParameterModifierType modifier = _Parameters[p].Config.Modifier;
                // Evaluated through the container, so a subclass override such as Buff.GetValue
                // applies, always at the container's current level.
                float value = _Container.GetValue(_Parameters[p].Config);
                // Example: a relative value of 1.2 with factor 0.5 becomes 1 + 0.2 × 0.5 = 1.1. An
                // absolute value of 10 with the same factor becomes 5.
                bool relative = modifier == ParameterModifierType.RelativeStackable || modifier == ParameterModifierType.RelativeNonstackable;
                parameter.Add(this, modifier, relative ? 1 + (value - 1) * factor : value * factor);
            }
        }

        /// <summary>
        /// Uses the same level default and skipping as AddParameters, but passes each value to
        /// ParameterModifier.Modify instead of Add.
        /// </summary>
        protected void ModifyParameters(Entity entity, int level = int.MinValue)
        {
            if (level == int.MinValue)
            {
                level = _Container.Level;
            }
            for (int p = 0; p < _Parameters.Length; p++)
            {
                ParameterModifier parameter = entity.GetParameter(_Parameters[p].Type);
                if (parameter == null)
                {
                    continue;
                }
                float value = _Parameters[p].Config.GetValue(level);
                parameter.Modify(this, _Parameters[p].Config.Modifier, value);
            }
        }

        /// <summary>
        /// Counterpart of the add helpers: removes the entry keyed by this behavior and each
        /// parameter's modifier type.
        /// </summary>
        protected void RemoveParameters(Entity entity)
        {
            for (int p = 0; p < _Parameters.Length; p++)
            {
                ParameterModifier parameter = entity.GetParameter(_Parameters[p].Type);
                if (parameter != null)
                {
                    parameter.Remove(this, _Parameters[p].Config.Modifier);
                }
            }
        }

        protected void AddBuffs(Entity entity, BehaviorBuff[] buffs)
        {
            for (int b = 0; b < buffs.Length; b++)
            {
                float probability = _Container.GetValue(buffs[b].Probability);
                // A probability of 1 or more applies the buff without rolling. Otherwise
                // Random.Range returns a value in [0, 1], and the buff applies when that value is
                // at most the probability; for example, 0.25 applies on roughly a quarter of
                // calls.
                if (probability >= 1.0f || Random.Range(0.0f, 1.0f) <= probability)
                {
                    // The level travels as a byte here and in the RPC, so buff levels are meant to
                    // stay within 0–255.
                    entity.Buffs.Server_AddBuff(buffs[b].Buff, _Initiator, (byte)_Container.Level);
                }
            }
        }

        /// <summary>
        /// Creates one container per config entry, with the same initiator and container type. Each
        /// container's Init adds its behaviors to the entity. Calling this again adds a second set
        /// beside the first.
        /// </summary>
        public void AddChildBehavoirContainers(Entity entity, int level = int.MinValue)
        {
            if (level == int.MinValue)
            {
                level = _Container.Level;
            }
            for (int i = 0; i < _Config.BehaviorContainerConfigs.Length; i++)
            {
                var c = new BehaviorContainer(_Initiator, _Config.BehaviorContainerConfigs[i],
                    _Container.ContainerType, level);
                c.Init(entity);

                _ChildBehaviorContainers.Add(c);
            }
        }

        protected void RemoveChildBehavoirContainersAll()
        {
            for(int c = 0; c < _ChildBehaviorContainers.Count; c++)
            {
                _ChildBehaviorContainers[c].Destroy();
            }
            _ChildBehaviorContainers.Clear();
        }

        /// <summary>
        /// Each container initializes its behaviors without registering them on the entity and is
        /// destroyed right away. Any effect must therefore come from the behaviors' constructors or
        /// Init.
        /// </summary>
        protected void ExecuteOneTimeBehaviourContainer(Entity entity, int level = int.MinValue)
        {
            if (level == int.MinValue)
            {
                level = _Container.Level;
            }
            for (int i = 0; i < _Config.BehaviorContainerConfigs.Length; i++)
            {
                var c = new BehaviorContainer(_Initiator, _Config.BehaviorContainerConfigs[i],
                    _Container.ContainerType, level);
                c.Init(entity, false);
                c.Destroy();
            }
        }

        /// <summary>
        /// Only children owned by the given entity change. The Level setter ignores unchanged
        /// values and otherwise calls OnLevelUpdated on every behavior of that child.
        /// </summary>
        protected void UpdateChildBehavoirContainers(Entity entity, int level = int.MinValue)
        {
            if (level == int.MinValue)
            {
                level = _Container.Level;
            }
            for (int c = 0; c < _ChildBehaviorContainers.Count; c++)
            {
                if (_ChildBehaviorContainers[c].Owner == entity)
                {
                    _ChildBehaviorContainers[c].Level = level;
                }
            }
        }

        public int Index
        {
            get { return _Index; }
        }

        public BehaviorContainer Container
        {
            get { return _Container; }
        }

        public Entity Owner
        {
            get { return _Owner; }
        }

        /// <summary>
        /// Called from BehaviorContainer.OnLevelUpdated with the previous and the new level.
        /// </summary>
        public abstract void OnLevelUpdated(int oldLevel, int newLevel);
    }
}
