/*
 * Names three target groups: all, allies or enemies only.
 */
namespace Rpg.Behavior
{
    public enum TargetType
    {
        All,
        Ally,
        Enemy
    }
}
