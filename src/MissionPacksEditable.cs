/// <summary>
/// Editable holder for MissionPacksConfig, using BaseEditable's load, save and validation.
/// </summary>
public class MissionPacksEditable: BaseEditable<MissionPacksConfig>
{

}
