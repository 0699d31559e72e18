/*
 * Localized mission goal text with two templates: the timed one is used when the task's GoalTime
 * is positive, with the time inserted by Localization.ReplaceTime, and the plain one otherwise;
 * slot 0 gets the task data.
 */
using System;
using UnityEngine;
using Rpg.Behavior;

[Serializable]
public class TaskGoalLocalization
{
	public MissionTaskGoal TaskGoal;

	public string Description;
	public string TimeDescription;

	public TaskGoalLocalization()
	{
	}

	public string GetDescription(MissionTaskConfig task)
	{
		if (task.GoalTime > 0)
		{
			return string.Format(Localization.ReplaceTime(TimeDescription, task.GoalTime), task.Parameter);
		}
		return string.Format(Description, task.Parameter);
	}

	/// <summary>
	/// Timed goals show progress such as "3/10" in slot 0, while untimed goals show only the target
	/// Parameter and ignore paramValue.
	/// </summary>
	public string GetProgressDescription(MissionTaskConfig task, int paramValue)
	{
		if (task.GoalTime > 0)
		{
			return string.Format(Localization.ReplaceTime(TimeDescription, task.GoalTime), paramValue + "/" + task.Parameter);
		}
		return string.Format(Description, task.Parameter);
	}

	public override string ToString()
	{
		return TaskGoal.ToString() + "|" + Description + "|" + TimeDescription;
	}
}
