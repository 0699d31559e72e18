/// <summary>
/// Groups of battle skills.
/// </summary>
public enum SkillBattleGroup
{
    Attack,
    Defense
}
