/// <summary>
/// IsDepricated returns false for every parameter type, so no type is treated as deprecated.
/// </summary>
public static class ParameterTypeHelper
{
    public static bool IsDepricated(ParameterType type)
    {
        return false;
    }
}
