/// <summary>
/// How a modifier combines; values index ParameterModifier's four entry lists.
/// </summary>
public enum ParameterModifierType
{
    AbsoluteStackable = 0,
    AbsoluteNonstackable = 1,
    RelativeStackable = 2,
    RelativeNonstackable = 3
}
