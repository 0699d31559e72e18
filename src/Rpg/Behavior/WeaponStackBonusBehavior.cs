using UnityEngine;

namespace Rpg.Behavior
{
    /// <summary>
    /// Each hit of the owner's weapon on the same target adds a stack, up to MaxCount; a hit on
    /// another target starts again from one, and ResetTime seconds without a hit (when above 0)
    /// drop all stacks. Its parameters hold times the stack count. The server counts the hits;
    /// every peer applies the count it receives.
    /// </summary>
    public class WeaponStackBonusBehavior : StateBehavior
    {
        private readonly WeaponStackBonusBehaviorConfig _WeaponStackBonusConfig;
        private Entity _LastTarget;
        private float _ResetTimer;
        private bool _Applied;

        public WeaponStackBonusBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
            _WeaponStackBonusConfig = config as WeaponStackBonusBehaviorConfig;
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            if(World.IsServer && _Owner is Unit)
                (_Owner as Unit).Weapon.AfterBulletHitEvent += AfterBulletHitHandler;
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            ApplyCount();
        }

        private void AfterBulletHitHandler(Entity victim)
        {
            int count = victim == _LastTarget && _Count > 0 ? Mathf.Min(_Count + 1, _WeaponStackBonusConfig.MaxCount) : 1;
            _LastTarget = victim;
            _ResetTimer = _WeaponStackBonusConfig.ResetTime;
            Server_ChangeState(BehaviorState.Work);
            if(count != _Count)
                Server_ChangeCount((byte)count);
        }

        public override void Server_Update(float deltaTime)
        {
            if(_Count <= 0 || _WeaponStackBonusConfig.ResetTime <= 0)
                return;
            _ResetTimer -= deltaTime;
            if(_ResetTimer > 0)
                return;
            _LastTarget = null;
            Server_ChangeCount(0);
            Server_ChangeState(BehaviorState.Standby);
        }

        public override void Client_ChangeCount(byte count)
        {
            base.Client_ChangeCount(count);

            ApplyCount();
        }

        private void ApplyCount()
        {
            if(_Applied)
                RemoveParameters(_Owner);
            _Applied = _Count > 0;
            if(!_Applied)
                return;
            AddParametersScaled(_Owner, _Count);
        }

        public override void Server_Use()
        {
        }

        protected override void StateChanged()
        {
        }

        public override void Destroy()
        {
            if(World.IsServer && _Owner is Unit)
                (_Owner as Unit).Weapon.AfterBulletHitEvent -= AfterBulletHitHandler;
            if(_Applied)
                RemoveParameters(_Owner);

            base.Destroy();
        }
    }
}
