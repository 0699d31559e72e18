/// <summary>
/// The layouts of the mission briefing; the value indexes BriefingGUI's gradient colours.
/// </summary>
public enum BriefingState
{
    Briefing,
    Victory,
    Defeat,
    InProgress
}
