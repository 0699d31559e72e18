using UnityEngine;

/// <summary>
/// A task of the mission in the briefing: its description, its reward in stars and a mark for its state.
/// </summary>
public class UITaskItem : MonoBehaviour
{
	public PackedSprite MarkIcon;
	public SpriteText Description;
	public SpriteText RewardText;
	public PackedSprite RewardIcon;

	[HideInInspector]
	public MissionTaskConfig MissionTask;
	[HideInInspector]
	public int Index;

	/// <summary>
	/// The mark's frame is the task's state in this battle (a task already completed in an earlier battle counts
	/// as completed).
	/// </summary>
	public void OnUpdate(BriefingState state)
	{
		Description.Text = Localization.GetTaskGoal(MissionTask.Goal).GetDescription(MissionTask);
		RewardText.Text = MissionTask.RewardStars.ToString();
		RewardText.Hide(false);
		RewardIcon.Hide(false);
		bool done = Profile.Instance.SelectedHeroData.GetMission(Profile.Instance.CurrentMission)[Index];
		QuestTaskState task = done ? QuestTaskState.Completed : World.Instance.Quest.GetState(Index);
		MarkIcon.SetCurFrame((int)task);
	}
}
