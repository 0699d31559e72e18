
/*
 * Recomputes whether the owner's health is low once in Init and again on every HealthChangedEvent.
 * It adds or removes its parameters and child containers only when that answer flips. There is no
 * IsServer check, so each peer runs it. Destroy removes whatever is still applied.
 */
namespace Rpg.Behavior
{
    /// <summary>
    /// Its parameters and child containers hold while the owner's health is at or below Threshold
    /// of its maximum (0..1). Every peer follows the health it receives.
    /// </summary>
    public class HealthChangedBehavior : Behavior
    {
        private readonly HealthChangedBehaviorConfig _HealthChangedConfig;
        private bool _Applied;

        public HealthChangedBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _HealthChangedConfig = config as HealthChangedBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            _Owner.HealthChangedEvent += HealthChangedHandler;
            UpdateState();
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            if(_Applied)
            {
                ModifyParameters(_Owner);
                UpdateChildBehavoirContainers(_Owner);
            }
        }

        private void HealthChangedHandler(Entity entity, float oldValue, float newValue)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            // A dead owner holds nothing.
            float healthMax = _Owner.GetParameterValue(ParameterType.HealthMax);
            // The healthMax > 0 test keeps a zero maximum from reading as low (0 <= 0). Example:
            // HealthMax 1000 and Threshold 0.3 make health low at 300 or less; at 301 it is off.
            bool low = !_Owner.IsDead && healthMax > 0
                && _Owner.Health <= healthMax * _Container.GetValue(_HealthChangedConfig.Threshold);
            if(low == _Applied)
                return;
            _Applied = low;
            if(low)
            {
                AddParameters(_Owner);
                AddChildBehavoirContainers(_Owner);
            }
            else
            {
                RemoveParameters(_Owner);
                RemoveChildBehavoirContainersAll();
            }
        }

        public override void Destroy()
        {
            _Owner.HealthChangedEvent -= HealthChangedHandler;
            // Without this, parameters and child containers added while health was low would stay
            // on the owner after the behavior is gone.
            if(_Applied)
            {
                RemoveParameters(_Owner);
                RemoveChildBehavoirContainersAll();
            }

            base.Destroy();
        }
    }
}
