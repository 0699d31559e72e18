/*
 * Groups the behaviors listed in one BehaviorContainerConfig so they share a level and an owner
 * entity. The constructor stores its inputs. Init creates each behavior by reflection from its
 * config ID, records the first activatable, state and temporary behavior, and either registers
 * each behavior with the entity or initializes it directly. Setting Level forwards the old and new
 * level to every behavior. GetValue evaluates formulas at the current level. Destroy marks the
 * behaviors destroyed and drops the container's references.
 */
using UnityEngine;

namespace Rpg.Behavior
{
    public class BehaviorContainer : IDObject
    {
        public string ID
        {
            get { return _Config.ID; }
        }

        /// <summary>
        /// Set directly by the constructor without notification. Only the Level setter notifies the
        /// behaviors.
        /// </summary>
        protected int _Level;

        public virtual int Level
        {
            get { return _Level; }
            set 
            {
                // Setting the current value again, such as 3 when the level is already 3, returns
                // here without notifying anyone.
                if (_Level == value)
                {
                    return;
                }
                int oldLevel = _Level;
                // Assigned before notifying, so behaviors that read Container.Level inside
                // OnLevelUpdated see the new level.
                _Level = value;
                OnLevelUpdated(oldLevel, _Level);
            }
        }
        protected Entity _Entity;

        public Entity Owner
        {
            get { return _Entity; }
        }

        protected Entity _Initiator;

        public BehaviorContainerType ContainerType
        {
            get { return _ContainerType; }
        }
        protected BehaviorContainerType _ContainerType;

        protected BehaviorContainerConfig _Config;

        protected Behavior[] _Behaviors;

        private ActivatableBehavior _ActivatableBehavior;

        public ActivatableBehavior ActivatableBehavior
        {
            get { return _ActivatableBehavior; }
        }

        protected IStateBehavior _StateBehavior;

        public IStateBehavior StateBehavior
        {
            get { return _StateBehavior; }
        }

        private TemporaryBehavior _TemporaryBehavior;

        public TemporaryBehavior TemporaryBehavior
        {
            get { return _TemporaryBehavior; }
        }

        public BehaviorContainer(Entity initiator, BehaviorContainerConfig config,
            BehaviorContainerType containerType, int level)
        {
            _Config = config;
            _Initiator = initiator;
            _Level = level;
            _ContainerType = containerType;
        }

        public void Init(Entity entity, bool addToOwner = true)
        {
            _Entity = entity;
            // One slot per config entry, in config order.
            _Behaviors = new Behavior[_Config.Behaviors.Length];

            for (int b = 0; b < _Config.Behaviors.Length; b++)
            {
                _Behaviors[b] = CreateBehavior(_Initiator, this,
                    _Config.Behaviors[b].ID,
                    _Config.Behaviors[b].Parameters);

                // Only the first ActivatableBehavior is kept. Later ones are logged but still
                // created and, if addToOwner is set, added to the entity. The two checks below
                // follow the same rule.
                if(_Behaviors[b] is ActivatableBehavior)
                {
                    if(_ActivatableBehavior != null)
                    {
                        Debug.LogError(_Config.ID + " contains more than one ActivatableBehavior!");
                    }
                    else
                    {
                        _ActivatableBehavior = _Behaviors[b] as ActivatableBehavior;
                    }
                }

                if (_Behaviors[b] is IStateBehavior)
                {
                    if (_StateBehavior != null)
                    {
                        Debug.LogError(_Config.ID + " contains more than one IStateBehavior!");
                    }
                    else
                    {
                        _StateBehavior = _Behaviors[b] as IStateBehavior;
                    }
                }

                if (_Behaviors[b] is TemporaryBehavior)
                {
                    if (_TemporaryBehavior != null)
                    {
                        Debug.LogError(_Config.ID + " contains more than one TemporaryBehavior!");
                    }
                    else
                    {
                        _TemporaryBehavior = _Behaviors[b] as TemporaryBehavior;
                    }
                }

                // When true, each behavior goes to Entity.AddBehavior. When false, it is
                // initialized here with index -1 and never added to the entity; one-time
                // containers use this path.
                if (addToOwner)
                {
                    entity.AddBehavior(_Behaviors[b]);
                }
                else
                {
                    _Behaviors[b].Init(entity, -1);
                }
            }
        }

        protected virtual void OnLevelUpdated(int oldLevel, int newLevel)
        {
            for (int b = 0; b < _Behaviors.Length; b++)
            {
                _Behaviors[b].OnLevelUpdated(oldLevel, newLevel);
            }
        }

        /// <summary>
        /// Virtual so that subclasses can change how formulas are evaluated. Buff overrides it.
        /// </summary>
        public virtual float GetValue(FormulaConfig parameter)
        {
            return parameter.GetValue(Level);
        }

        protected static Behavior CreateBehavior(Entity initiator, BehaviorContainer container, 
            string behaviorId, ParameterLevelValue[] parameters)
        {
            var config = DataBase.BehaviorConfigs[behaviorId];

            // The class name comes from the enum name; for example, Type Aura becomes
            // "Rpg.Behavior.AuraBehavior". Type.GetType without an assembly name searches only the
            // executing assembly and mscorlib. A name it cannot resolve throws
            // NotImplementedException.
            string typeName = "Rpg.Behavior." + config.Type.ToString() + "Behavior";

            System.Type type = System.Type.GetType(typeName);

            if (type == null)
            {
                throw new System.NotImplementedException(config.Type.ToString());
            }
            // The order must match the Behavior constructor: initiator, container, config,
            // parameters.
            object[] parametersEffect = new object[] { initiator, container, config, parameters };
            return System.Activator.CreateInstance(type, parametersEffect) as Behavior;
        }

        public virtual void Destroy()
        {
            // Only the Destroyed flag is set. Behavior.Destroy is not called, so the behaviors
            // keep their fields and Valid. _Config is kept, so ID stays readable after this call.
            for (int b = 0; b < _Behaviors.Length; b++)
            {
                _Behaviors[b].Destroyed = true;
            }
            _Behaviors = null;
            _ActivatableBehavior = null;
            _Entity = null;
            _Initiator = null;
        }
    }
}
