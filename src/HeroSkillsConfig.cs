/*
 * Validates and links one hero's skill tree. Initialize checks each skill, dependency and
 * default-skill entry, rejects HeroType.None and HeroType.Count, requires unique non-empty skill
 * IDs, and builds a temporary graph to check that dependencies name known skills and that skills
 * are reachable from roots. ResolveReferences then resolves every entry against the database, sums
 * the max levels, fills the index-to-ID table and builds the stored parent-to-child graph. The
 * graph lookups, GetSkills and TotalSkillPoints depend on ResolveReferences having succeeded.
 */
using Rpg.Behavior;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class HeroSkillsConfig : IDatabaseConfig
{
	public HeroType Hero;

	public HeroSkillConfig[] Skills;
	public SkillDependencyConfig[] SkillDependencies;
	public DefaultSkillConfig[] DefaultSkills;

	/// <summary>
	/// Sum of MaxLevel over all skills, set by ResolveReferences; it matches what
	/// CalcTotalMaxSkillPoints computes on demand.
	/// </summary>
	private int _TotalSkillPoints;
	/// <summary>
	/// Maps each skill's Index to its SkillID; built in ResolveReferences.
	/// </summary>
	private string[] _Skills;

	/// <summary>
	/// Directed graph keyed by SkillID with arcs from parent to child, so a node's Input arcs are
	/// its prerequisites.
	/// </summary>
	private Graph.GraphClassicDirected<HeroSkillConfig, SkillDependencyConfig> _SkillsGraph;

	public HeroSkillsConfig()
	{
	}

	/// <summary>
	/// Recomputes on each call and needs no prior ResolveReferences; for example, max levels 3, 5
	/// and 1 give 9.
	/// </summary>
	public int CalcTotalMaxSkillPoints()
	{
		int result = 0;

		for (int index = 0; index < this.Skills.Length; index++)
		{
			HeroSkillConfig configSkill = this.Skills[index];

			result += configSkill.MaxLevel;
		}

		return result;
	}

	public string[] GetSkills()
	{
		return _Skills;
	}

	/// <summary>
	/// Stops at the first failure, and entry checks run before the hero check and the cross-entry
	/// checks, so a malformed entry is reported first.
	/// </summary>
	public bool Initialize(ref string message)
	{
		for (int index = 0; index < this.Skills.Length; index++)
		{
			if (this.Skills[index].Initialize(ref message) == false)
			{
				message += this.Hero + " Skills [" + index + "] Initialization failed!\n";
				return false;
			}
		}

		for (int index = 0; index < this.SkillDependencies.Length; index++)
		{
			if (this.SkillDependencies[index].Initialize(ref message) == false)
			{
				message += this.Hero + " SkillDependencies [" + index + "] Initialization failed!\n";
				return false;
			}
		}

		for (int index = 0; index < this.DefaultSkills.Length; index++)
		{
			if (this.DefaultSkills[index].Initialize(ref message) == false)
			{
				message += this.Hero + " DefaultSkills [" + index + "] Initialization failed!\n";
				return false;
			}
		}

		if (this.Hero == HeroType.None ||
			this.Hero == HeroType.Count)
		{
			message += "Hero cannot be " + this.Hero + "\n";
			return false;
		}

		// The ID check runs first so that the graph check below sees non-empty, distinct SkillIDs
		// as node keys.
		if (ValidateSkillsParams(ref message) == false)
		{
			message += "ValidateSkillsParams failed\n";
			return false;
		}

		if (ValidateSkillsReferences(ref message) == false)
		{
			message += "ValidateSkillsReferences failed\n";
			return false;
		}

		return true;
	}
//////////////////////////////////////////////////////////////////////////	
	public HeroSkillConfig GetHeroSkillConfig(string type)
	{
		// Valid only after ResolveReferences has built _SkillsGraph.
		Graph.Node<HeroSkillConfig, SkillDependencyConfig> node = _SkillsGraph.GetNode(type);

		return node.Attributes;
	}

	/// <summary>
	/// Returns the node's incoming arcs; because arcs run parent to child, these come from the
	/// prerequisite skills, and each arc's Attributes holds its dependency config.
	/// </summary>
	public List<Graph.Arc<HeroSkillConfig, SkillDependencyConfig>> GetRequiredSkills(string type)
	{
		Graph.Node<HeroSkillConfig, SkillDependencyConfig> node = _SkillsGraph.GetNode(type);

		return node.Input;
	}
	
	/// <summary>
	/// The first matching default entry wins, and a skill with no entry yields 0.
	/// </summary>
	public int GetDefaultSkillValue(string type)
	{
		for (int index = 0; index < this.DefaultSkills.Length; index++)
		{
			if (this.DefaultSkills[index].Type == type)
			{
				return this.DefaultSkills[index].Level;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Builds nodes and arcs without repeating the ID and endpoint checks, so it relies on
	/// Initialize having passed on the same arrays; unlike the graph in ValidateSkillsReferences,
	/// this one is kept for later lookups.
	/// </summary>
	public bool ResolveReferences(ref string message)
	{
		// Reset so that a repeated call does not add onto a previous total.
		_TotalSkillPoints = 0;

		for (int index = 0; index < this.Skills.Length; index++)
		{
			if (this.Skills[index].ResolveReferences(ref message) == false)
			{
				message += this.Hero + " Skills [" + index + "] ResolveReferences failed!\n";
				return false;
			}
			_TotalSkillPoints += this.Skills[index].MaxLevel;
		}

		for (int index = 0; index < this.SkillDependencies.Length; index++)
		{
			if (this.SkillDependencies[index].ResolveReferences(ref message) == false)
			{
				message += this.Hero + " SkillDependencies [" + index + "] ResolveReferences failed!\n";
				return false;
			}
		}

		for (int index = 0; index < this.DefaultSkills.Length; index++)
		{
			if (this.DefaultSkills[index].ResolveReferences(ref message) == false)
			{
				message += this.Hero + " DefaultSkills [" + index + "] ResolveReferences failed!\n";
				return false;
			}
		}

		// build skills graph;
		_SkillsGraph = new Graph.GraphClassicDirected<HeroSkillConfig, SkillDependencyConfig>();

		// Sized to the skill count, so every skill Index must lie in 0..Length-1 with no repeats
		// (three skills need 0, 1 and 2), and an index outside that range throws
		// IndexOutOfRangeException.
		_Skills = new string[this.Skills.Length];

		// The explicit null fill marks every slot as free for the duplicate check below.
		for (int index = 0 ; index < this.Skills.Length; index++)
		{
			_Skills[index] = null;
		}

		for (int index = 0 ; index < this.Skills.Length; index++)
		{
			HeroSkillConfig skillConfig = this.Skills[index];

			// A taken slot means two skills share an Index.
			if (_Skills[skillConfig.Index] != null)
			{
				message += this.Hero + " HeroSkillsConfig::Duplicate skill index " + skillConfig.Index + " for " + _Skills[skillConfig.Index] + " and " + skillConfig.SkillID;
				return false;
			}

			_Skills[skillConfig.Index] = skillConfig.SkillID;

			_SkillsGraph.AddNode(skillConfig.SkillID, skillConfig);
		}

		for (int index = 0; index < this.SkillDependencies.Length; index++)
		{
			SkillDependencyConfig dependencyConfig = this.SkillDependencies[index];

			// The arc runs from Parent to Child, so the child's Input list holds its
			// prerequisites.
			Graph.Arc<HeroSkillConfig, SkillDependencyConfig> arc = _SkillsGraph.CreateArc(dependencyConfig.Parent, dependencyConfig.Child);

			arc.Attributes = dependencyConfig;
		}

		return true;
	}
	
	/// <summary>
	/// Stays zero until ResolveReferences runs.
	/// </summary>
	public int TotalSkillPoints
	{
		get
		{
			return _TotalSkillPoints;
		}
	}
//////////////////////////////////////////////////////////////////////////
	// internal
	//
	private bool ValidateSkillsParams(ref string message)
	{
		// Collects the IDs seen so far; the first empty or repeated ID stops the check.
		List<string> skills = new List<string>();

		for (int index = 0; index < this.Skills.Length; index++)
		{
			HeroSkillConfig skillConfig = this.Skills[index];

			if (String.IsNullOrEmpty(skillConfig.SkillID))
			{
				message += this.Hero + ": Skill type [" + index + "] cannot be empty!\n";
				return false;
			}

			if (skills.Contains(skillConfig.SkillID))
			{
				message += this.Hero + " Multiple entrance of skill type " + skillConfig.SkillID + "\n";
				return false;
			}

			skills.Add(skillConfig.SkillID);
		}

		return true;
	}

	/// <summary>
	/// Builds a throwaway graph of SkillIDs and dependency arcs, then requires at least one root
	/// and that the roots reach every node.
	/// </summary>
	private bool ValidateSkillsReferences(ref string message)
	{
		// build a graph of skill trees
		Graph.GraphClassicDirected<HeroSkillConfig, SkillDependencyConfig> graph = new Graph.GraphClassicDirected<HeroSkillConfig, SkillDependencyConfig>();

		for (int index = 0; index < this.Skills.Length; index++)
		{
			HeroSkillConfig skillConfig = this.Skills[index];

			graph.AddNode(skillConfig.SkillID, skillConfig);
		}

		for (int index = 0; index < this.SkillDependencies.Length; index++)
		{
			SkillDependencyConfig dependencyConfig = this.SkillDependencies[index];
			// A self-dependency is rejected before the existence checks.
			if (dependencyConfig.Child == dependencyConfig.Parent)
			{
				message += this.Hero + " Skill reference [" + index + "]: Child = Parent = " + dependencyConfig.Child + "\n";
				return false;
			}
			if (graph.HasNode(dependencyConfig.Child) == false)
			{
				message += this.Hero + " Skill reference [" + index + "]: Child " + dependencyConfig.Child + " not found!\n";
				return false;
			}
			if (graph.HasNode(dependencyConfig.Parent) == false)
			{
				message += this.Hero + " Skill reference [" + index + "]: Parent + " + dependencyConfig.Parent + " not found!\n";
				return false;
			}

			Graph.Arc<HeroSkillConfig, SkillDependencyConfig> arc = graph.CreateArc(dependencyConfig.Parent, dependencyConfig.Child);

			arc.Attributes = dependencyConfig;
		}

		// Roots are nodes without incoming arcs; an empty skill list, or one where every skill has
		// a parent, fails here.
		List<Graph.Node<HeroSkillConfig, SkillDependencyConfig>> rootList = graph.GetNodesThatHaveNotInputArcs();

		if (rootList.Count == 0)
		{
			message += this.Hero + " Skill trees have not roots (independed skills)!\n";
			return false;
		}

		// Compares the number of nodes the roots reach with the total node count; for example, 5
		// skills with only 4 reachable fail.
		int accessibilityCount = graph.GetDirectAccessibility(rootList);
		if (accessibilityCount < graph.GetCardinatity())
		{
			message += this.Hero + " has unreachable skills in tree!\n";
			return false;
		}

		return true;
	}

	/// <summary>
	/// Checks presence only, so unlike GetDefaultSkillValue it tells a missing entry apart from one
	/// whose level is 0.
	/// </summary>
	public bool HasDefaultSkill(string skillId)
	{
		for (int i = 0; i < DefaultSkills.Length; i++)
		{
			if (DefaultSkills[i].Type == skillId)
			{
				return true;
			}
		}

		return false;
	}
}
