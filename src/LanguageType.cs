/// <summary>
/// Localization language; the value + 1 is the column read from the TXT tables.
/// </summary>
public enum LanguageType
{
    Ru = 0,
    En = 1
}
