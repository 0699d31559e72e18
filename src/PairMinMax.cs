using System;

/// <summary>
/// A range of values.
/// </summary>
[Serializable]
public class PairMinMax
{
    public float Min;
    public float Max;

    public float GetDistance()
    {
        return Max - Min;
    }
}
