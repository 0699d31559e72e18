using UnityEngine;

/// <summary>
/// A hero to pick in a room; its button's ID is the hero's value. A hero another player of the team has taken
/// cannot be picked.
/// </summary>
public class UIRoomHeroBtn : MonoBehaviour
{
	public UIButton Button;
	public PackedSprite Picture;

	private HeroType _Hero;

	public void Setup(HeroType hero)
	{
		_Hero = hero;
		Button.ID = (int)hero;
		Picture.PlayAnim(hero.ToString());
		Refresh();
	}

	public void Refresh()
	{
		object team = PhotonNetwork.player.customProperties[PlayerProperties.Team];
		Button.controlIsEnabled = team == null || RoomDlg.HeroIsFree((TeamType)(int)team, _Hero);
	}

	public void Disable()
	{
		Button.controlIsEnabled = false;
	}
}
