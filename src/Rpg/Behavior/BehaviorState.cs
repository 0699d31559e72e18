/*
 * Fixes a behavior's three states to numbers zero, one and two.
 */
namespace Rpg.Behavior
{
    public enum BehaviorState
    {
        Standby = 0,
        Work = 1,
        Cooldown = 2,

    }
}
