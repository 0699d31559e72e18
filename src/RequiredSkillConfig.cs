/*
 * Plain data pairing a skill type with a level, with no validation.
 */
using System;

[Serializable]
public class RequiredSkillConfig
{
	public string Type;

	public int Level;

	public RequiredSkillConfig()
	{
	}
}
