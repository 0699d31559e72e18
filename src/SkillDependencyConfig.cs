/*
 * One parent-to-child edge between skills by ID: Initialize checks that both IDs are non-empty,
 * and ResolveReferences checks that each exists in DataBase.SkillConfigs.
 */
using Rpg.Behavior;
using System;

[Serializable]
public class SkillDependencyConfig : IDatabaseConfig
{
	public string Parent;
	public string Child;

	public SkillDependencyConfig()
	{
	}

	public bool Initialize(ref string message)
	{
		if (String.IsNullOrEmpty(this.Parent))
		{
			message += "Wrong Parent skill ID!\n";
			return false;
		}

		if (String.IsNullOrEmpty(this.Child))
		{
			message += "Wrong Child skill ID!\n";
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Parent is checked first, so when both are missing only the parent is reported.
	/// </summary>
	public bool ResolveReferences(ref string message)
	{
		if (DataBase.SkillConfigs[this.Parent] == null)
		{
			message += "Skill Parent " + this.Parent + " not found!\n";
			return false;
		}

		if (DataBase.SkillConfigs[this.Child] == null)
		{
			message += "Skill Child " + this.Child + " not found!\n";
			return false;
		}

		return true;
	}
}
