/// <summary>
/// Item kinds; values 0..13 index HeroItemConfig.ItemTypeSort and the ItemTypes table, Count marks unset.
/// </summary>
public enum ItemType
{
    Pistol = 0,
    AssaultRifle = 1,
    Shotgun = 2,
    Sight = 3,
    Ammo = 4,
    Clips = 5,
    Helmet = 6,
    Binoculars = 7,
    BulletproofVest = 8,
    Boots = 9,
    Trainers = 10,
    AidKit = 11,
    Grenade = 12,
    SniperRifle = 13,
    Count = 14
}
