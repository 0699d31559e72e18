using UnityEngine;

/// <summary>
/// A room of the room list: its name and players; its button joins it.
/// </summary>
public class UIRoomItemButton : MonoBehaviour
{
	public UIButton Button;
	public SpriteText Name;
	public SpriteText Players;

	public System.Action<RoomInfo> OnJoin;

	private RoomInfo _Room;

	public void Setup(RoomInfo room)
	{
		_Room = room;
		Name.Text = room.name;
		Players.Text = room.playerCount + "/" + room.maxPlayers;
		Button.OnClick += OnClick;
	}

	private void OnClick(int id)
	{
		if (OnJoin != null)
		{
			OnJoin(_Room);
		}
	}
}
