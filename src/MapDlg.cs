/*
 * Shows the mission-selection dialog for the profile's selected hero. The first Show builds one
 * button per mission config, grouped into pages of twelve, and every Show refreshes the buttons.
 * Clicking a button plays a click, loads the PvE level for that button's index and hides the
 * dialog. Escape goes back to the main menu.
 */
using UnityEngine;
using System;

public class MapDlg : Dialog
{
	public SpriteText				Caption;
	public GameObject				MissionButtonPrefab;

	const int						ItemsPerPage = 12;
	/// <summary>
	/// Null until the first SetupMissions runs. After that it holds one button per mission in index
	/// order, and its being set stops later rebuilds.
	/// </summary>
	UIMissionButton[]				_MissionButtons;

	#region Public

	public override void Init()
	{
		base.Init();

		Caption.Text = Localization.Get(StringName.SelectMission);
	}

	public override void Show()
	{
		base.Show();
		
		SetupMissions();
		UpdateLabels();
		for(int i = 0; i < _MissionButtons.Length; ++i)
		{
			_MissionButtons[i].Refresh();
		}
	}

	public void Update()
	{
		if(!gameObject.activeSelf) return;

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnClose();
		}
	}

	#endregion


	#region Private

	void SetupMissions()
	{
		if(_MissionButtons != null) return;

		MissionPackConfig config = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero);
		int N		= config.Configs.Length;
		_MissionButtons	= new UIMissionButton[N];

		// Ceiling division: 25 missions give 2 full pages and a remainder of 1, so 3 pages with 1
		// button on the last. 24 missions give 2 pages, with the last page set to a full 12.
		int pages			= N / ItemsPerPage;
		int itemsOnLastPage = N % ItemsPerPage;
		int itemIndex		= 0;
		if(itemsOnLastPage > 0) ++pages;
		else itemsOnLastPage = ItemsPerPage;

		for(int page = 0; page < pages; ++page)
		{
			GameObject pageGO = new GameObject("Page" + page);
			pageGO.transform.localPosition = Vector3.zero;

			int n = ItemsPerPage;
			if(page == pages-1) n = itemsOnLastPage;

			for (int i = 0;i < n; ++i)
			{
				GameObject missionGO = Instantiate(MissionButtonPrefab) as GameObject;
				missionGO.transform.parent = pageGO.transform;
				missionGO.transform.localPosition = GetMissionPosition(i);

				_MissionButtons[itemIndex] = missionGO.GetComponent<UIMissionButton>();
				_MissionButtons[itemIndex].Index = itemIndex;
				// Button ID is the mission index, which OnMissionStart receives.
				_MissionButtons[itemIndex].Button.ID = itemIndex;
				_MissionButtons[itemIndex].Button.OnClick += OnMissionStart;

				itemIndex++;
			}
			pageGO.transform.parent = transform;
		}
	}

	Vector3 GetMissionPosition(int i)
    {
        Vector3 ret = new Vector3();
		ret.z = -0.1f;

        // Four columns per row. For i = 5, dx = 1 and dy = 1, so x = 311 + 133 - 512 = -68 and y =
        // 529 - 159 - 384 = -14.
        int dx = i % 4;
        int dy = (i - dx) / 4;
        ret.x = (311 + dx * 133)  - 512;
        ret.y = (529 - dy * 159)  - 384;

		return ret;
    }

	void OnMissionStart(int id)
	{
		SoundManager.Play(SoundName.Click);
		LoaderScene.LoadPveLevel(id);
		Hide();
	}

	void UpdateLabels()
	{
	}

	void OnClose()
	{
		SoundManager.Play(SoundName.Click);
		Hide();
		GameAPI.Instance.ShowDialog(DialogName.MainMenu);
	}

	#endregion
}
