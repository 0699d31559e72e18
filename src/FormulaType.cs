/// <summary>
/// How a FormulaConfig turns a level into a value.
/// </summary>
public enum FormulaType
{
    Const,
    Linear,
    Quadratic,
    Log,
    MaxValue,
    MinValue
}
