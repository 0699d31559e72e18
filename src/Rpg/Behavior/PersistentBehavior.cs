
namespace Rpg.Behavior
{
    /// <summary>
    /// Passive behavior: its parameters and child containers hold on the owner for as long as it
    /// lives, at the container's level.
    /// </summary>
    public class PersistentBehavior : Behavior
    {
        public PersistentBehavior(Entity initiator, BehaviorContainer container, BehaviorConfig config, ParameterLevelValue[] parameters):
            base(initiator, container, config, parameters)
        {
        }

        public override void Init(Entity owner, int index)
        {
            base.Init(owner, index);

            AddParameters(_Owner);
            AddChildBehavoirContainers(_Owner);
        }

        public override void OnLevelUpdated(int oldLevel, int newLevel)
        {
            ModifyParameters(_Owner);
            UpdateChildBehavoirContainers(_Owner);
        }

        public override void Destroy()
        {
            RemoveParameters(_Owner);
            RemoveChildBehavoirContainersAll();

            base.Destroy();
        }
    }
}
