/// <summary>
/// Inventory slots; Inventory makes one slot per value below Count.
/// </summary>
public enum SlotType
{
    Head = 0,
    Body = 1,
    Legs = 2,
    Arm = 3,
    Grenade = 4,
    AidKit = 5,
    Count = 6
}
