/*
 * Describes a hero's skill slot. Initialize checks the skill ID and that the upgrade cost covers
 * MaxLevel. ResolveReferences checks that the skill exists and that its limit allows that level.
 */
using System;
using UnityEngine;

[Serializable]
public class HeroSkillConfig : BaseSkillConfig, IDatabaseConfig
{
    public int Index;
    public int MaxLevel;

    #region IDatabaseConfig implementation

    public bool Initialize(ref string message)
    {
        if (string.IsNullOrEmpty(SkillID))
        {
            message += "HeroSkillConfig Skill ID is empty!\n";
            return false;
        }

        // When the upgrade cost uses a table, its length must reach MaxLevel: a table of 4 entries
        // fails for MaxLevel 5. Formula-based costs always pass.
        if (!UpgradeCost.CheckLevel(MaxLevel))
        {
            message += "HeroSkillConfig " + SkillID + " required level " + MaxLevel +". Fill UpgradeCost!\n";
            return false;
        }

        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        var skillConfig = DataBase.SkillConfigs[SkillID];
        if (skillConfig == null)
        {
            message += "HeroSkillConfig skill " + SkillID + " not found!\n";
            return false;
        }

        // Example: LimitLevel 3 with MaxLevel 5 fails and reports "MaxLevel 5/3".
        if (skillConfig.LimitLevel < MaxLevel)
        {
            message += "HeroSkillConfig " + SkillID + " MaxLevel " + MaxLevel + "/" + skillConfig.LimitLevel + " (skill limit level)!\n";
            return false;
        }

        return true;
    }

    #endregion
}
