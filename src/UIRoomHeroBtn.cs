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

	/// <summary>
	/// Reads the room's published players, so that it also works for a client of a room whose master (a console
	/// server) has no player properties.
	/// </summary>
	public void Refresh()
	{
		object team = PhotonNetwork.player.customProperties[PlayerProperties.Team];
		Button.controlIsEnabled = team == null || _Hero == HeroType.None
			|| !System.Array.Exists(RoomDlg.GetRoomPlayers(), p => !p.IsBot && p.ID != PhotonNetwork.player.ID && p.Team == (TeamType)(int)team && p.Hero == _Hero);
	}

	public void Disable()
	{
		Button.controlIsEnabled = false;
	}
}
