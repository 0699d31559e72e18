/// <summary>
/// Garment items are worn, consumables are used up.
/// </summary>
public enum InventoryType
{
    Garment,
    Consumable
}
