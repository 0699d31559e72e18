/// <summary>
/// Editable holder for MobConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class MobConfigsEditable : BaseEditable<MobConfigs> { }
