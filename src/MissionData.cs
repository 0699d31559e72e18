/// <summary>
/// Mission data.
/// </summary>
[System.Serializable]
public class MissionData
{
	/// <summary>
	/// Holds one bit per task. GetMedalsCount counts the set bits among the first
	/// MissionQuestConfig.TaskCount of them.
	/// </summary>
	public BitArray8 CompletedTasks;

	/// Serialization only
	public MissionData() {}

	public MissionData(bool create)
	{

	}

	public bool this[int i] { get{ return this.CompletedTasks[i]; }}


	public int GetMedalsCount()
	{
		int count = 0;

		for (int i = 0; i < MissionQuestConfig.TaskCount; i++)
		{
			if (CompletedTasks[i]) count++;
		}

		return count;
	}
}
