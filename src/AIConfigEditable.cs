/// <summary>
/// Editable holder for AIConfig, using BaseEditable's load, save and validation.
/// </summary>
public class AIConfigEditable : BaseEditable<AIConfig> { }
