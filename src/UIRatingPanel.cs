using UnityEngine;

/// <summary>
/// One row of the leaderboard: place, name, wins, losses and rating; empty when set up with null.
/// </summary>
public class UIRatingPanel : MonoBehaviour
{
	public SpriteText Place;
	public SpriteText Name;
	public SpriteText WinCount;
	public SpriteText LooseCount;
	public SpriteText Score;

	public void Setup(BelnotiaRatingInfo info)
	{
		Place.Text = info == null ? string.Empty : info.Place.ToString();
		Name.Text = info == null ? string.Empty : info.Name;
		WinCount.Text = info == null ? string.Empty : info.WinCount.ToString();
		LooseCount.Text = info == null ? string.Empty : info.LooseCount.ToString();
		Score.Text = info == null ? string.Empty : info.Score.ToString();
	}
}
