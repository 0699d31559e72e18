/// <summary>
/// Serializable progress for one hero: its lock state, stars, skills, and one MissionData per
/// level. All LevelCount missions are created in the constructor.
/// </summary>
[System.Serializable]
public class HeroData
{
	public const int LevelCount = 12;

	public HeroType Hero;
	public bool Locked;
	public int Stars;
	public SkillDataList Skills;
	public MissionData[] Missions;

	public HeroData()
	{
		Missions = new MissionData[LevelCount];
		for(int i = 0; i < Missions.Length; i++)
		{
			Missions[i] = new MissionData();
		}
	}

	public MissionData GetMission(int index)
	{
		return Missions[index];
	}
}
