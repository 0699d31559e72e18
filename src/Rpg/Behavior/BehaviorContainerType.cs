/*
 * Enumerates three behavior container kinds: skill, buff and debuff.
 */
using Rpg.Behavior;

namespace Rpg.Behavior
{
    public enum BehaviorContainerType
    {
        Skill,
        Buff,
        Debuff
    }
}
