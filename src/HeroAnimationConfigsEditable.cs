/// <summary>
/// Editable holder for HeroAnimationConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class HeroAnimationConfigsEditable : BaseEditable<HeroAnimationConfigs> { }
