/*
 * Localized skill text keyed by skill ID. Level details come from the skill's behavior container,
 * which fills the LevelInformation template, and ToString joins all four fields with "|".
 */
using System;
using Rpg.Behavior;

[Serializable]
public class SkillLocalization : IComparable<SkillLocalization>
{
	public string Skill;
	public string Name;
	public string Description;
	public string LevelInformation;

	public SkillLocalization(){}

	/// <summary>
	/// Uses the ID as both key and display name, with empty description and level texts.
	/// </summary>
	public SkillLocalization(string id)
	{
		Skill = id;
		Name = id;
		Description = string.Empty;
		LevelInformation = string.Empty;
	}

	/// <summary>
	/// A null config yields a fixed warning string instead of level details.
	/// </summary>
	public string GetLevelInformation(int level, SkillConfig config, HeroType heroType)
	{
		if (config == null)
		{
			UnityEngine.Debug.LogWarning("HeroSkillConfig not found!");
			return "HeroSkillConfig not found!";
		}
		else
		{
			return config.BehaviorContainerConfig.GetLevelInformation(level, LevelInformation, heroType);
		}
	}

	public int CompareTo(SkillLocalization cfg)
	{
		return ConfigHelper.AlphanumericComparison(this.Skill, cfg.Skill);
	}

	public override string ToString()
	{
		return Skill + "|" + Name + "|" + Description + "|" + LevelInformation;
	}
}
