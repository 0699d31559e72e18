using System.Collections.Generic;

/// <summary>
/// One looped effect slot of EntityEffectController: the effect (null when empty) and who asked for it.
/// </summary>
public class EffectControllerData
{
    public Effect Effect;
    public List<IObject> Subcribers = new List<IObject>();
}
