/// <summary>
/// State of the remote config and analytics start-up.
/// </summary>
public enum ParseLoggerState
{
    None,
    Initalizing,
    Success,
    Failed
}
