/// <summary>
/// Editable holder for InAppConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class InAppConfigsEditable : BaseEditable<InAppConfigs> { }
