/// <summary>
/// Editable holder for HeroCommonConfig, using BaseEditable's load, save and validation.
/// </summary>
public class HeroCommonConfigEditable : BaseEditable<HeroCommonConfig> { }
