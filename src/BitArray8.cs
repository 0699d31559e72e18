using System;

/// <summary>
/// Eight flags in one byte; bit i is this[i].
/// </summary>
[Serializable]
public struct BitArray8
{
    public byte Data;

    public bool this[int i]
    {
        get { return (Data & (1 << i)) != 0; }
        set
        {
            if (value)
                Data = (byte)(Data | (1 << i));
            else
                Data = (byte)(Data & ~(1 << i));
        }
    }
}
