
/// <summary>
/// Holds a fixed table of ParameterModifier objects indexed by ParameterType, each built with no
/// owning entity. Add creates a modifier with the configured min and max for that type and replaces
/// any earlier one at that index. The indexer returns null for any type never added.
/// </summary>
public class GUIParameters
{
    // ====================================================================================== //

    private ParameterModifier[] _Params;

    // ====================================================================================== //

    public GUIParameters()
    {
        var paramCount = 47;
        _Params = new ParameterModifier[paramCount];
    }

    // ====================================================================================== //

    public ParameterModifier Add(ParameterType parameterType, float baseValue)
    {
        var pair = DataBase.CommonConfig.Get(parameterType);
        return _Params[(int)parameterType] = new ParameterModifier(null, parameterType, baseValue, pair.Min, pair.Max);
    }

    // ====================================================================================== //

    public ParameterModifier this[ParameterType type]
    {
        get { return _Params[(int)type]; }
    }
}
