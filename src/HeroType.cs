/// <summary>
/// Playable and enemy heroes. Values index the Heroes localization table and GUIHelper.HeroIndex (value + 1): Dasha 0, Lara 3, Sniper 7, VDV 8.
/// </summary>
public enum HeroType
{
    None = -1,
    Dasha = 0,
    Guard = 1,
    Lara = 3,
    Sniper = 7,
    VDV = 8,
    Count = 9
}
