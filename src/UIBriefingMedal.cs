using UnityEngine;

/// <summary>
/// A medal of the mission briefing: not earned, earned before, or earned in this battle.
/// </summary>
public class UIBriefingMedal : MonoBehaviour
{
	public enum BriefingMedalState
	{
		None,
		Old,
		New
	}

	public PackedSprite Picture;

	/// <summary>
	/// The picture's frame is the state: empty, medal, new medal.
	/// </summary>
	public void Show(BriefingMedalState state)
	{
		Picture.SetCurFrame((int)state);
	}
}
