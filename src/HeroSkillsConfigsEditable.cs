/// <summary>
/// Editable holder for HeroSkillsConfigs, using BaseEditable's load, save and validation.
/// </summary>
public class HeroSkillsConfigsEditable : BaseEditable<HeroSkillsConfigs> { }
