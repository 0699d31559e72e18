/*
 * A list of one hero's skills. Get finds a skill by ID or returns null, and SpendPoints sums the
 * levels of all skills.
 */
using UnityEngine;

/// <summary>
/// Skill data.
/// </summary>
[System.Serializable]
public class SkillDataList : System.Collections.Generic.List<SkillData>
{
	public SkillDataList() {}

	public SkillData Get(string skillType)
	{
		for (int i = 0 ; i < this.Count; i++)
		{
			if (this[i].Skill == skillType)
			{
				return this[i];
			}
		}
	
		return null;
	}

	public int SpendPoints()
	{
		int sum = 0;
		for (int i = 0 ; i < this.Count; i++)
		{
			sum += this[i].Level;
		}
		// The total is clamped to 0..60, so levels that sum to 75 report 60.
		sum = Mathf.Clamp(sum, 0, 60);
		return sum;
	}
}
