using System;

[Serializable]
public class BaseSkillConfig
{
    /// <summary>
    /// Gets the default skill identifier.
    /// </summary>
    public string SkillID;

    public FormulaConfig UpgradeCost;
}
