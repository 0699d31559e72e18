
/*
 * A behavior container built from a BuffConfig's container config. It keeps the BuffConfig so that
 * Buffs can read its ID. ToString shows the ID and the working timer of its activatable behavior,
 * treated as a TemporaryBehavior, to one decimal place.
 */
namespace Rpg.Behavior
{
    public class Buff : BehaviorContainer
    {
        private BuffConfig _BuffConfig;
        public BuffConfig BuffConfig
        {
            get { return _BuffConfig; }
        }
        
        private Effect _Effect;

        public Buff(Entity initiator, BuffConfig config, BehaviorContainerType containerType, int level) 
            : base(initiator, config.BehaviorContainerConfig, containerType, level)
        {
            _BuffConfig = config;
        }

        public override string ToString()
        {
            return ID + " " + (ActivatableBehavior as TemporaryBehavior).WorkingTimer.ToString("f1");
        }

        public override float GetValue(FormulaConfig parameter)
        {
            return parameter.GetValue(Level);
        }
    }
}
