
namespace Rpg.Behavior
{
    /// <summary>
    /// Scales its parameters by the distance to the target hit by the owner's weapon: the full
    /// value at Distance or farther, proportionally less when nearer. The parameters are on the
    /// owner only for that hit. Server only, for units.
    /// </summary>
    public class EntityDistanceBehavior : Behavior
    {
        private readonly EntityDistanceBehaviorConfig _EntityDistanceConfig;
        private bool _Applied;

        public EntityDistanceBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _EntityDistanceConfig = config as EntityDistanceBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer && _Owner is Unit)
            {
                (_Owner as Unit).Weapon.BeforBulletHitEvent += BeforBulletHitHandler;
                (_Owner as Unit).Weapon.AfterBulletHitEvent += AfterBulletHitHandler;
            }
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        private void BeforBulletHitHandler(Entity victim)
        {
            float distance = (victim.Position - _Owner.Position).magnitude;
            float full = _Container.GetValue(_EntityDistanceConfig.Distance);
            float scale = full > 0 ? UnityEngine.Mathf.Clamp01(distance / full) : 1;

            _Applied = true;
            AddParametersScaled(_Owner, scale);
        }

        private void AfterBulletHitHandler(Entity victim)
        {
            if(_Applied)
            {
                _Applied = false;
                RemoveParameters(_Owner);
            }
        }

        public override void Destroy()
        {
            if(World.IsServer && _Owner is Unit)
            {
                (_Owner as Unit).Weapon.BeforBulletHitEvent -= BeforBulletHitHandler;
                (_Owner as Unit).Weapon.AfterBulletHitEvent -= AfterBulletHitHandler;
            }

            base.Destroy();
        }
    }
}
