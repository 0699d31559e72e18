/// <summary>
/// Goals of mission quest tasks; values index the TaskGoals table.
/// </summary>
public enum MissionTaskGoal
{
    Win,
    KillMobs,
    KillTurrets,
    EarnMoney,
    DieLimit,
    TurretLooseLimit
}
