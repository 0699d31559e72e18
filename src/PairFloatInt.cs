/*
 * Serializable pair of a float key and an int value, keeping the parameterless constructor that
 * XML serialization requires.
 */
using System;

[Serializable]
public class PairFloatInt
{
    public float Key;
    public int Value;

    public PairFloatInt()
    {
    }

    public PairFloatInt(float key, int value)
    {
        Key = key;
        Value = value;
    }
}
