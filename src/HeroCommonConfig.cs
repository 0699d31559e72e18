using System;

/// <summary>
/// Values shared by all heroes: levels and experience, rewards for kills, respawn, the bounds of
/// the menu's parameter bars and the prices of locked heroes.
/// </summary>
[Serializable]
public class HeroCommonConfig : IDatabaseConfig
{
    public int LevelMax;

    /// <summary>
    /// The experience needed to go from level L to L + 1.
    /// </summary>
    public FormulaConfig ExperienceForLevel;

    /// <summary>
    /// Money and experience for killing an entity of each type, by its level.
    /// </summary>
    public EntityValueConfig[] EntityValues;

    public FormulaConfig Respawn;
    public FormulaConfig HeroKilledMoneyLoose;
    public FormulaConfig MCoinsRespawnCost;

    public PairMinMax GuiHealth;
    public PairMinMax GuiArmor;
    public PairMinMax GuiDamage;
    public PairMinMax GuiAttackSpeed;
    public PairMinMax GuiSpeed;

    public HeroPriceConfig[] HeroUnlockPrice;

    /// <summary>
    /// The total experience a hero has on reaching the level; level 1 starts at 0.
    /// </summary>
    public int GetExperienceForLevel(int level)
    {
        return (int)ExperienceForLevel.GetSumm(level - 1);
    }

    public int GetExperience(EntityType type, int level)
    {
        return (int)GetEntityValue(type).Experience.GetValue(level);
    }

    public float GetMoney(EntityType type, int level)
    {
        return GetEntityValue(type).Money.GetValue(level);
    }

    private EntityValueConfig GetEntityValue(EntityType type)
    {
        for (int i = 0; i < EntityValues.Length; i++)
        {
            if (EntityValues[i].Type == type)
                return EntityValues[i];
        }
        throw new ArgumentException("HeroCommonConfig | no entity values for " + type);
    }

    public bool Initialize(ref string message)
    {
        if (LevelMax < 1)
        {
            message += "HeroCommonConfig | LevelMax must be at least 1!\n";
            return false;
        }

        if (!CheckFormula(ExperienceForLevel, "ExperienceForLevel", ref message) ||
            !CheckFormula(Respawn, "Respawn", ref message) ||
            !CheckFormula(HeroKilledMoneyLoose, "HeroKilledMoneyLoose", ref message) ||
            !CheckFormula(MCoinsRespawnCost, "MCoinsRespawnCost", ref message))
        {
            return false;
        }

        for (int t = 0; t < (int)EntityType.Count; t++)
        {
            EntityValueConfig values = Array.Find(EntityValues, v => v.Type == (EntityType)t);
            if (values == null)
            {
                message += "HeroCommonConfig | no entity values for " + (EntityType)t + "\n";
                return false;
            }
            if (!CheckFormula(values.Money, (EntityType)t + " Money", ref message) ||
                !CheckFormula(values.Experience, (EntityType)t + " Experience", ref message))
            {
                return false;
            }
        }

        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }

    private bool CheckFormula(FormulaConfig formula, string name, ref string message)
    {
        if (formula == null || !formula.Initialize() || !formula.CheckLevel(LevelMax))
        {
            message += "HeroCommonConfig | formula " + name + " is wrong or shorter than LevelMax!\n";
            return false;
        }
        return true;
    }
}
