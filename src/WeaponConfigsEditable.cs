/// <summary>
/// Editable holder for WeaponConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class WeaponConfigsEditable : BaseEditable<WeaponConfigs> { }
