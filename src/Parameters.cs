
/// <summary>
/// Holds an entity's ParameterModifier objects in a fixed table indexed by ParameterType. Add
/// creates a modifier for a type with the configured min and max and replaces any earlier one at
/// that index; the indexer returns null for types never added. Client_SetValue forwards a value
/// straight to that type's modifier, bypassing its modifier lists, and needs that type to have been
/// added first.
/// </summary>
public class Parameters
{
    // ====================================================================================== //

    private ParameterModifier[] _Params;

    // ====================================================================================== //

    public Parameters()
    {
        var paramCount = 47;
        _Params = new ParameterModifier[paramCount];
    }

    // ====================================================================================== //

    public ParameterModifier Add(Entity owner, ParameterType parameterType, float baseValue)
    {
        var pair = DataBase.CommonConfig.Get(parameterType);
        return _Params[(int)parameterType] = new ParameterModifier(owner, parameterType, baseValue, pair.Min, pair.Max);
    }

    // ====================================================================================== //

    public void Client_SetValue(ParameterType type, float value)
    {
        _Params[(int)type].Client_SetValue(value);
    }

    // ====================================================================================== //

    public ParameterModifier this[ParameterType type]
    {
        get { return _Params[(int)type]; }
    }
}
