/// <summary>
/// Editable holder for HeroConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class HeroConfigsEditable : BaseEditable<HeroConfigs> { }
