
namespace Rpg.Behavior
{
    /// <summary>
    /// Passive behavior whose parameters take the owner's battle level instead of the container's.
    /// The level is watched on every peer, since the level-up event is raised on the server only.
    /// </summary>
    public class BattleLevelBehavior : Behavior
    {
        private int _Level;

        public BattleLevelBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            _Level = _Owner.Level;
            AddParameters(_Owner, _Level);
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
        }

        public override void Server_Update(float deltaTime)
        {
            UpdateLevel();
        }

        public override void Client_Update(float deltaTime)
        {
            UpdateLevel();
        }

        private void UpdateLevel()
        {
            if(_Level == _Owner.Level)
                return;
            _Level = _Owner.Level;
            ModifyParameters(_Owner, _Level);
        }

        public override void Destroy()
        {
            RemoveParameters(_Owner);

            base.Destroy();
        }
    }
}
