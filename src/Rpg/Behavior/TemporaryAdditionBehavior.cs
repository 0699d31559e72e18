/*
 * Adds a behavior's parameters and child containers to the owner for a limited time. Init reads
 * Duration at the container's level, applies everything at once and starts the timer. Each update,
 * on server or client, counts the timer down and takes the additions off when it reaches zero.
 * _Applied makes level updates and Destroy touch the owner only while the additions are on.
 */
using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Adds its parameters and child containers to the owner when it starts, and takes them off
    /// after Duration seconds. Every peer counts its own time.
    /// </summary>
    public class TemporaryAdditionBehavior : Behavior
    {
        private readonly TemporaryAdditionBehaviorConfig _TemporaryAdditionConfig;
        private float _Timer;
        private bool _Applied;

        public TemporaryAdditionBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _TemporaryAdditionConfig = config as TemporaryAdditionBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            _Timer = _Container.GetValue(_TemporaryAdditionConfig.Duration);
            _Applied = true;
            AddParameters(_Owner);
            AddChildBehavoirContainers(_Owner);
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            if(_Applied)
            {
                ModifyParameters(_Owner);
                UpdateChildBehavoirContainers(_Owner);
            }
        }

        public override void Server_Update(float deltaTime)
        {
            UpdateTimer(deltaTime);
        }

        public override void Client_Update(float deltaTime)
        {
            UpdateTimer(deltaTime);
        }

        private void UpdateTimer(float deltaTime)
        {
            if(!_Applied)
                return;
            // Clamping at zero keeps the equality test below reliable. With 0.3 left and a 0.5
            // step, the timer becomes 0 rather than -0.2.
            _Timer = Mathf.Max(_Timer - deltaTime, 0);
            if(_Timer == 0)
                Remove();
        }

        private void Remove()
        {
            // Cleared first, so a later level update or Destroy changes nothing more.
            _Applied = false;
            RemoveParameters(_Owner);
            RemoveChildBehavoirContainersAll();
        }

        public override void Destroy()
        {
            if(_Applied)
                Remove();

            base.Destroy();
        }
    }
}
