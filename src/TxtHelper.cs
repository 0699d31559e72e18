using System;

/// <summary>
/// Helpers for the localization tables.
/// </summary>
public static class TxtHelper
{
    /// <summary>
    /// The enum value of that name; throws ArgumentException on an unknown name.
    /// </summary>
    public static T ToEnum<T>(string name)
    {
        return (T)Enum.Parse(typeof(T), name.Trim());
    }
}
