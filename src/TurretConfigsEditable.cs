/// <summary>
/// Editable holder for TurretConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class TurretConfigsEditable : BaseEditable<TurretConfigs> { }
