/*
 * A leaderboard dialog. Each Show blocks UI input, shows a waiting animation and requests
 * leaderboard entries with the arguments 0 and 25. The response handler unblocks input, then
 * either shows an error or a no-scores message with the list cleared, or fills the current
 * player's panel and the scroll list. Closing returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaitingDlg : Dialog
{
	public GameObject			UIRatingPanelPrefab;
	public UIScrollList			ScrollList;
	public UIRatingPanel		CurrentPlayer;
	public DiscreteRotationAnimation WaitingAnim;
	public SpriteText			ErrorCaption;
	public SpriteText			Title;

	#region Public

	public override void Init()
	{
		base.Init();
		Title.Text = Localization.Get(StringName.Ratings);
	}

	public override void Show()
	{
		base.Show();
		RequestLeaderboards();
	}

	#endregion


	#region Private

	void RequestLeaderboards()
	{
		UIManager.instance.blockInput = true;
		WaitingAnim.Show();
		ErrorCaption.Text = string.Empty;
		BelnotiaCommunication.GetLeaderboard(LeaderboardsHandler, 0, 25);
	}

	void LeaderboardsHandler(BelnotiaErrorType result, BelnotiaRatingInfo playerInfo, List<BelnotiaRatingInfo> players)
	{
		WaitingAnim.Hide();
		// Input is unblocked and the animation hidden before the result is checked, so a failed
		// request also releases the UI.
		UIManager.instance.blockInput = false;

		if(result != BelnotiaErrorType.Ok)
		{
			ErrorCaption.Text = Localization.Get(StringName.NoServerConnection);
			CurrentPlayer.Setup(null);
			ScrollList.ClearList(true);
			return;
		}

		if(players.Count > 0)
		{
			ErrorCaption.Text = string.Empty;
			// The player's score is also saved to PlayerPrefs under "PlayerRating", but only when
			// the returned list is non-empty.
			PlayerPrefs.SetInt("PlayerRating", playerInfo.Score);
			CurrentPlayer.Setup(playerInfo);
			SetupList(players);
		}
		else
		{
			ErrorCaption.Text = Localization.Get(StringName.NoScores);
			CurrentPlayer.Setup(null);
			ScrollList.ClearList(true);
		}
	}

	void SetupList(List<BelnotiaRatingInfo> ratings)
	{
		// The list is cleared first. Each prefab instance has its panel filled and its
		// UIListItemContainer started before AddItem.
		ScrollList.ClearList(true);
		for(int i = 0; i < ratings.Count; ++i)
		{
			BelnotiaRatingInfo item = ratings[i];
			GameObject go = Instantiate(UIRatingPanelPrefab) as GameObject;

			UIListItemContainer container = go.GetComponent<UIListItemContainer>();
			go.transform.localPosition = Vector3.zero;
			UIRatingPanel panel = go.GetComponent<UIRatingPanel>();
			panel.Setup(item);
			container.Start();

			ScrollList.AddItem(go);
		}
	}

	void OnClose()
	{
		SoundManager.Play(SoundName.Click);
		Hide();
		GameAPI.Instance.ShowDialog(DialogName.MainMenu);
	}

	#endregion
}
