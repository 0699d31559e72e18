/// <summary>
/// Skill data.
/// </summary>
[System.Serializable]
public class SkillData
{
	public string Skill;
	public int Level;
	public float RemaningTime;

	public SkillData() {}
}
