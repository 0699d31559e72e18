/*
 * Holds game-wide values and the min/max bounds of unit parameters. Get finds the bounds of a
 * parameter by scanning the list and returns the first match. A parameter that is not listed gets
 * one shared pair from float.MinValue to float.MaxValue, so it is effectively unbounded.
 * Initialize checks StarsForMCoin and the parameter list, then hands over to PvpRating.
 * ResolveReferences only forwards to PvpRating. Each check stops at the first failure, adds a line
 * to message and returns false.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Values shared by the whole game: profile defaults, combat constants and the bounds of the unit
/// parameters.
/// </summary>
[Serializable]
public class CommonConfig : IDatabaseConfig
{
    public int DefaultMoney;
    public int DefaultStars;
    public int DefaultMCoins;
    public int DefaultMaxItems;
    public int StarsForMCoin = 1;

    public float ShieldStartRegenTime;
    public float BushDistance;
    public float MinBushDistance;
    public float MinDamageCoefAfterArmor;

    public PvpRatingConfig PvpRating;

    public ParameterPairMinMax[] Parameters;

    /// <summary>
    /// One object is returned for every parameter that is not listed, so a lookup allocates
    /// nothing.
    /// </summary>
    private static readonly ParameterPairMinMax _Unbounded = new ParameterPairMinMax { Min = float.MinValue, Max = float.MaxValue };

    /// <summary>
    /// The bounds of a parameter; a parameter that is not listed is unbounded.
    /// </summary>
    public PairMinMax Get(ParameterType type)
    {
        for (int i = 0; i < Parameters.Length; i++)
        {
            if (Parameters[i].Type == type)
                return Parameters[i];
        }
        return _Unbounded;
    }

    public bool Initialize(ref string message)
    {
        if (StarsForMCoin <= 0)
        {
            message += "CommonConfig | StarsForMCoin must be positive!\n";
            return false;
        }

        // Types already seen are kept in this list; Contains scans it, so a repeated type fails on
        // its second occurrence.
        var types = new List<ParameterType>();
        for (int i = 0; i < Parameters.Length; i++)
        {
            if (types.Contains(Parameters[i].Type))
            {
                message += "CommonConfig | duplicated parameter " + Parameters[i].Type + "\n";
                return false;
            }
            // Min equal to Max passes, which pins the parameter to a single value.
            if (Parameters[i].Min > Parameters[i].Max)
            {
                message += "CommonConfig | parameter " + Parameters[i].Type + " Min is greater than Max\n";
                return false;
            }
            types.Add(Parameters[i].Type);
        }

        return PvpRating.Initialize(ref message);
    }

    public bool ResolveReferences(ref string message)
    {
        return PvpRating.ResolveReferences(ref message);
    }
}
