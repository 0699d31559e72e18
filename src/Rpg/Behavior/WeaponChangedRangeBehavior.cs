
namespace Rpg.Behavior
{
    /// <summary>
    /// Its parameters follow the owner's weapon range: each value is scaled by the current range
    /// and is re-applied whenever the range changes. Every peer.
    /// </summary>
    public class WeaponChangedRangeBehavior : Behavior
    {
        private ParameterModifier _WeaponRange;
        private bool _Applied;
        private bool _Applying;

        public WeaponChangedRangeBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            _WeaponRange = _Owner.GetParameter(ParameterType.WeaponRange);
            if(_WeaponRange == null)
                return;
            _WeaponRange.ValueChangedEvent += WeaponRangeChangedHandler;
            Apply(_WeaponRange.Value);
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            if(_WeaponRange != null)
                Apply(_WeaponRange.Value);
        }

        private void WeaponRangeChangedHandler(Entity owner, ParameterType type, float oldValue, float newValue)
        {
            Apply(newValue);
        }

        private void Apply(float range)
        {
            // A parameter of this behavior that moves the range itself must not re-enter.
            if(_Applying)
                return;
            _Applying = true;
            if(_Applied)
                RemoveParameters(_Owner);
            _Applied = true;
            AddParametersScaled(_Owner, range);
            _Applying = false;
        }

        public override void Destroy()
        {
            if(_WeaponRange != null)
            {
                _WeaponRange.ValueChangedEvent -= WeaponRangeChangedHandler;
                RemoveParameters(_Owner);
            }

            base.Destroy();
        }
    }
}
