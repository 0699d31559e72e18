/*
 * Holds the skill tree config for every hero, allows at most one per hero, and forwards both
 * loading passes to each tree, stopping at the first failure. Get returns the first tree for a
 * hero, or null when none exists.
 */
using Rpg.Behavior;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class HeroSkillsConfigs : IDatabaseConfig
{
	public HeroSkillsConfig[] Configs;
	
	public HeroSkillsConfigs()
	{
	}
//////////////////////////////////////////////////////////////////////////
	public HeroSkillsConfig Get(HeroType heroType)
	{
		for (int index = 0; index < this.Configs.Length; index++)
		{
			if (this.Configs[index].Hero == heroType)
			{
				return this.Configs[index];
			}
		}

		return null;
	}

	public bool Initialize(ref string message)
	{
		List<HeroType> heroList = new List<HeroType>();

		for (int index = 0; index < this.Configs.Length; index++)
		{
			// The duplicate check comes before Initialize, so a second tree for a hero is rejected
			// without being validated.
			if (heroList.Contains(this.Configs[index].Hero))
			{
				message += "Multiple skills trees for " + this.Configs[index].Hero + "\n";
				return false;
			}

			if (this.Configs[index].Initialize(ref message) == false)
			{
				message += this.Configs[index].Hero + " Initialize failed\n";
				return false;
			}

			heroList.Add(this.Configs[index].Hero);
		}

		return true;
	}

	/// <summary>
	/// Has no duplicate check of its own and relies on Initialize having run over the same array.
	/// </summary>
	public bool ResolveReferences(ref string message)
	{
		for (int index = 0; index < this.Configs.Length; index++)
		{
			if (this.Configs[index].ResolveReferences(ref message) == false)
			{
				message += this.Configs[index].Hero + " ResolveReferences failed\n";
				return false;
			}
		}

		return true;
	}
}
