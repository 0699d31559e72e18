/// <summary>
/// State of a mission quest task.
/// </summary>
public enum QuestTaskState
{
    NotAssigned,
    InProgress,
    Completed,
    Failed
}
