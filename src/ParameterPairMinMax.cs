/*
 * A PairMinMax range tagged with a parameter type.
 */
using System;

[Serializable]
public class ParameterPairMinMax : PairMinMax { public ParameterType Type; }
