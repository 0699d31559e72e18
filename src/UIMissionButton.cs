/*
 * Shows one mission slot for the selected hero. It lights up to three medal sprites by the medals
 * earned, and it enables and numbers the button only for the first mission or when the previous
 * mission has a medal. An index of -1 blanks the slot. Start, the Index setter and Refresh all
 * redraw through OnMissionUpdated.
 */
using System;
using UnityEngine;

public class UIMissionButton : MonoBehaviour
{
	public UIButton Button;
	public SpriteText NameText;
	public PackedSprite Medal1;
	public PackedSprite Medal2;
	public PackedSprite Medal3;

	private int _Index = -1;

	private void Start()
	{
		OnMissionUpdated();
	}

	public int Index
	{
		get
		{
			return _Index;
		}
		set
		{
			_Index = value;
			OnMissionUpdated();
		}
	}

	public void Refresh()
	{
		OnMissionUpdated();
	}

	private void OnMissionUpdated()
	{
		if (_Index == -1)
		{
			Medal1.gameObject.SetActive(false);
			Medal2.gameObject.SetActive(false);
			Medal3.gameObject.SetActive(false);
			Button.controlIsEnabled = false;
			NameText.Text = string.Empty;
		}
		else
		{
			MissionData mission = Profile.Instance.SelectedHeroData.GetMission(Index);
			int medalsCount = mission.GetMedalsCount();
			Medal1.gameObject.SetActive(medalsCount >= 1);
			Medal2.gameObject.SetActive(medalsCount >= 2);
			Medal3.gameObject.SetActive(medalsCount >= 3);
			// A mission unlocks when the one before it has at least one medal. For example, Index
			// 3 needs a medal on mission 2, and Index 0 is always open.
			bool controlIsEnabled = Index == 0 || Profile.Instance.SelectedHeroData.GetMission(Index - 1).GetMedalsCount() > 0;
			if (Config.CheatsOn)
			{
				controlIsEnabled = true;
			}
			Button.controlIsEnabled = controlIsEnabled;
			// The label is one-based, so Index 2 shows "3". Locked slots show no text.
			NameText.Text = (!controlIsEnabled) ? string.Empty : (Index + 1).ToString();
		}
	}
}
