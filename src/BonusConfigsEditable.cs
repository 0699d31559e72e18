/// <summary>
/// Editable holder for BonusConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class BonusConfigsEditable : BaseEditable<BonusConfigs> { }
