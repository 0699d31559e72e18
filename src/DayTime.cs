/// <summary>
/// Parts of the day of DayTimeSettings, in the order of DayTimeDesc.DayTimes.
/// </summary>
public enum DayTime
{
    Night,
    Morning,
    Day,
    Evening
}
