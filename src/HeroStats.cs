/*
 * Tracks one hero's match counters and turns them into scores using the shared PvP rating config.
 * Kill counts are weighted by per-category coefficients, with a victory or defeat bonus added to
 * the rating, and the reward is capped separately for wins and losses.
 */
using UnityEngine;

public class HeroStats
{
    public int KilledMobs
    {
        get;
        set;
    }

    public int KilledTurrets
    { 
        get;
        set;
    }

    public int KilledHeroes
    { 
        get;
        set;
    }

    public int KilledBases
    { 
        get;
        set;
    }

    public int Deathes
    {
        get;
        set;
    }

    public int RespawnRequests
    {
        get;
        set;
    }

    public float TotalMoney
    { 
        get;
        set;
    }

    public int RespawnSpentMoney
    { 
        get;
        set;
    }

    public int TurretLooses
    {
        get;
        set;
    }

    public int ExperienceLast
    { 
        get;
        set;
    }

    public HeroStats()
    {
    }
    
    /// <summary>
    /// The victory or defeat term is added only when finished is true, so a match still running
    /// scores kills alone. Each weighted kill term is truncated to int separately before it is
    /// summed.
    /// </summary>
    public int CalcRating(TeamType team, bool finished)
    {
        PvpRatingConfig ratingCfg = DataBase.CommonConfig.PvpRating;
        int result = 0;
        if (finished)
        {
            if (World.Instance.WinTeam == team)
            {
                result += ratingCfg.Victory;
            }
            else
            {
                result += ratingCfg.Defeat;
            }
        }
        result += (int)(ratingCfg.KillBase * KilledBases);
        result += (int)(ratingCfg.KillHero * KilledHeroes);
        result += (int)(ratingCfg.KillTurret * KilledTurrets);
        result += (int)(ratingCfg.KillMob * KilledMobs);
        return result;
    }

    /// <summary>
    /// Sums the same weighted kill terms as CalcRating, then maps them into a bounded reward. A win
    /// gives min(250, 50 + 12·r), so r = 10 yields 170 and r = 20 is capped at 250. A loss gives
    /// min(70, 5 + 5·r), so r = 10 yields 55 and r = 14 is capped at 70.
    /// </summary>
    public static int CalcReward(Hero hero, bool win)
    {
        PvpRatingConfig ratingCfg = DataBase.CommonConfig.PvpRating;
        int result = 0;
        result += (int)(ratingCfg.KillBase * hero.Stats.KilledBases);
        result += (int)(ratingCfg.KillHero * hero.Stats.KilledHeroes);
        result += (int)(ratingCfg.KillTurret * hero.Stats.KilledTurrets);
        result += (int)(ratingCfg.KillMob * hero.Stats.KilledMobs);
        if (win)
        {
            result = Mathf.Min(250, 50 + result * 12);
        }
        else
        {
            result = Mathf.Min(70, 5 + result * 5);
        }
        return result;
    }
}
