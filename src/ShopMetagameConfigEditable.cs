/// <summary>
/// Editable holder for ShopMetagameConfig, using BaseEditable's load, save and validation.
/// </summary>
public class ShopMetagameConfigEditable : BaseEditable<ShopMetagameConfig>{ }
