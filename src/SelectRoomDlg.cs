/*
 * Lobby dialog that lists open Photon rooms of the UnlimitedPick match type and lets the player
 * join one or create one. While the dialog is shown, Photon sends its callback messages only to
 * this object, and Hide clears that target again. The list is rebuilt on each room-list update,
 * and the last snapped item is restored when the dialog is shown again. Join and create requests
 * show the waiting dialog, which the joined or failed callbacks hide before opening the room
 * dialog or an error message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class SelectRoomDlg : Dialog
{
	public UIButton					CreateRoom;
	public UITextField				RoomNameInput;
	public UIScrollList				ScrollList;
	public GameObject 				RoomItemPrefab;
	public SpriteText				PingText;
	public SpriteText				PlayerNameText;
	public SpriteText				InfoText;

	public SpriteText				BlueTeamText;
	public SpriteText				RedTeamText;
	public SpriteText				Title;

	public UIRadioBtn				RoomNameSortBtn;
	public UIRadioBtn				PingSortBtn;
	public UIRadioBtn				ReadySortBtn;
	public UIRadioBtn				PowerSortBtn;

	/// <summary>
	/// The buttons now in the scroll list, rebuilt from scratch on each refresh.
	/// </summary>
	private List<UIRoomItemButton>	_Rooms;

	/// <summary>
	/// The number of rooms listed; Update subtracts it from the server's room count to show the
	/// rooms that are not listed.
	/// </summary>
	private int 					_OpenedRoomsCount;
	/// <summary>
	/// Index of the last snapped list item, -1 until one snaps; Show scrolls back to it.
	/// </summary>
	private int						_SelectedIndex			=	-1;
	/// <summary>
	/// Whole seconds of Time.time at the last info refresh; -1 forces a refresh on the first frame.
	/// </summary>
	private int						_LastUpdateTime			=	-1;
	
	public override void Init()
	{
		base.Init();
		
		_Rooms					=	new List<UIRoomItemButton>();
		_DialogName				=	DialogName.SelectRoom;
		
		CreateRoom.OnClick		+=	OnCreateRoom;
		// Creating a room is allowed only inside the lobby; this is checked again on Show and
		// OnJoinedLobby.
		CreateRoom.controlIsEnabled	=	PhotonNetwork.insideLobby;
		
		PlayerNameText.Text		=	Localization.Get(StringName.Player) + ": " + Profile.Instance.Name;
		
		BlueTeamText.Text			=	Localization.Get(StringName.BlueTeam);
		RedTeamText.Text		=	Localization.Get(StringName.RedTeam);
		
		RoomNameSortBtn.Text	=	Localization.Get(StringName.RoomNameSort);
		PingSortBtn.Text		=	Localization.Get(StringName.PingSort);
		ReadySortBtn.Text		=	Localization.Get(StringName.ReadySort);
		PowerSortBtn.Text		=	Localization.Get(StringName.PowerSort);
		
		Title.Text				=	Localization.Get(StringName.SelectRoom);
		CreateRoom.Text			=	Localization.Get(StringName.CreateRoom);
	}
	
	public override void Hide()
	{
		// Undoes what Show sets up, so Photon callbacks and the snap delegate stay paired with
		// visibility.
		PhotonNetwork.SendMonoMessageTargets = null;
		ScrollList.RemoveItemSnappedDelegate(OnItemSnapped);
		
		base.Hide();
	}
	
	private void RefreshRoomList()
	{
		ScrollList.ClearList(true);
		_Rooms.Clear();
		
		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		
		int count = 0;
		
		for(int i = 0; i < rooms.Length; ++i)
		{
			RoomInfo room = rooms[i];
			
			if(!room.open)
				continue;
			
			// Rooms without this property or with another match type are skipped; the cast
			// unboxes, so the stored value has to be a boxed int.
			object type = room.customProperties[RoomProperties.MatchType];
			if(type == null || (int)type != (int)MatchType.UnlimitedPick)
				continue;
				
			GameObject go	=	Instantiate(RoomItemPrefab) as GameObject;
			
			UIListItemContainer container			=	go.GetComponent<UIListItemContainer>();
			go.transform.localPosition				=	Vector3.zero;
			
			UIRoomItemButton roomItem				=	go.GetComponent<UIRoomItemButton>();
			roomItem.Setup(room);
			roomItem.OnJoin							+=	OnJoinRoom;
			
			container.Start();
			
			ScrollList.AddItem(go);

			_Rooms.Add(roomItem);
			
			count				+=	 1;
		}
		
		_OpenedRoomsCount		=	count;
	}
	
	private void OnJoinRoom(RoomInfo room)
	{
		// The waiting dialog stays up until OnJoinedRoom or OnPhotonJoinRoomFailed hides it.
		WaitingResponseDlg response		= 	GameAPI.Instance.GetDialog(DialogName.WaitingResponse) as WaitingResponseDlg;
		response.Show(Localization.Get(StringName.JoinToRoom));
		
		PhotonNetwork.JoinRoom(room.name);
	}
	
	private void OnPhotonMaxCccuReached()
	{
		Debug.Log("SelectRoomDlg::OnPhotonMaxCccuReached");
	}
	
	private void OnDisconnectedFromPhoton()
	{
		Debug.Log("SelectRoomDlg::OnDisconnectedFromPhoton");
		// Any disconnect, including one started by OnClose, returns to the main menu.
		GoToMainMenu();
	}
	
	private void GoToMainMenu()
	{
		Hide();
		GameAPI.Instance.ShowDialog(DialogName.MainMenu);
	}
	
	public override void Show()
	{
		base.Show();
		
		// A new set holding only this object, so Photon messages reach this dialog alone.
		PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
		PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
		
		CreateRoom.controlIsEnabled	=	PhotonNetwork.insideLobby;
		
		ScrollList.Start();
		ScrollList.PositionItems();
		ScrollList.ScrollToItem(_SelectedIndex, 0.0f);
		ScrollList.AddItemSnappedDelegate(OnItemSnapped);
		
		// Defaults to "<Room> <player name>" unless a custom name was stored when a room was last
		// created.
		RoomNameInput.Text		=	string.IsNullOrEmpty(Config.CustomRoomName) ? Localization.Get(StringName.Room) + " " + Profile.Instance.Name : Config.CustomRoomName;
		
		PlayerNameText.Text		=	Localization.Get(StringName.Player) + ": " + Profile.Instance.Name;
		
		// Without a connection, the dialog gives up at once and returns to the main menu.
		if(!PhotonNetwork.connected)
		{
			Debug.LogError("Connection not established!");
			GoToMainMenu();
		}
	}
	
	private void OnItemSnapped(IUIListObject item)
	{
		_SelectedIndex = item.Index;
	}
	
	private void OnCreateRoom(int id)
	{
		if(!PhotonNetwork.insideLobby)
			return;
		
		SoundManager.Play(SoundName.Click);

		ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
		// Match type, an empty player list and the host name; all three are also exposed to the
		// lobby, which is how RefreshRoomList can filter on MatchType.
		roomProperties.Add(RoomProperties.MatchType, Config.Data.Match);
		roomProperties.Add(RoomProperties.Players, string.Empty);
		roomProperties.Add(RoomProperties.Host, PhotonNetwork.player.name);

		WaitingResponseDlg response		= 	GameAPI.Instance.GetDialog(DialogName.WaitingResponse) as WaitingResponseDlg;
		response.Show(Localization.Get(StringName.CreationRoom));
		
        RoomOptions roomOptions			=	new RoomOptions();
        roomOptions.isVisible 			= 	true;
        roomOptions.isOpen 				= 	true;
        roomOptions.maxPlayers			=	Config.MaxPlayers;
       	roomOptions.customRoomProperties	=	roomProperties;
        roomOptions.customRoomPropertiesForLobby = new string[] {RoomProperties.MatchType, RoomProperties.Players, RoomProperties.Host};
        
       	// The typed name is remembered, so Show offers it again next time.
       	Config.CustomRoomName			=	RoomNameInput.Text;
        
        PhotonNetwork.CreateRoom(Config.CustomRoomName, roomOptions, TypedLobby.Default);
	}
	
	private void OnCreatedRoom()
	{
		Debug.Log("SelectRoomDlg::OnCreatedRoom");
	}
	
	private void OnJoinedRoom()
	{
		Debug.Log("SelectRoomDlg::OnJoinedRoom");

		GameAPI.Instance.GetDialog(DialogName.WaitingResponse).Hide(); 
		
		Hide();

		RoomDlg room					=	GameAPI.Instance.GetDialog(DialogName.Room) as RoomDlg;
		// The room dialog is opened with the same match type that was used to create rooms.
		room.Show(Config.Data.Match);
	}
	
	private void OnConnectedToMaster()
	{
		Debug.Log("SelectRoomDlg::OnConnectedToMaster");
	}
	
	private void OnPhotonJoinRoomFailed()
	{
		Debug.Log("SelectRoomDlg::OnPhotonJoinRoomFailed");
		
		GameAPI.Instance.GetDialog(DialogName.WaitingResponse).Hide();
		
		MessageDlg message				=	GameAPI.Instance.GetDialog(DialogName.Message) as MessageDlg;
		message.Show(Localization.Get(StringName.JoinToRoom), Localization.Get(StringName.JoinToRoomError));
	}
	
	private void OnReceivedRoomListUpdate()
	{
		RefreshRoomList();
	}

	private void OnJoinedLobby()
	{
		Debug.Log("SelectRoomDlg::OnJoinedLobby");
		
		CreateRoom.controlIsEnabled	=	PhotonNetwork.insideLobby;
	}
	
	private void OnPhotonCreateRoomFailed()
	{
		Debug.Log("SelectRoomDlg::OnPhotonCreateRoomFailed");
		
		GameAPI.Instance.GetDialog(DialogName.WaitingResponse).Hide();
		
		MessageDlg message				=	GameAPI.Instance.GetDialog(DialogName.Message) as MessageDlg;
		message.Show(Localization.Get(StringName.CreationRoom), Localization.Get(StringName.CreationRoomError));
	}
	
	private void OnClose()
	{
		SoundManager.Play(SoundName.Click);
		// When connected, the menu change is left to OnDisconnectedFromPhoton; otherwise it
		// happens here.
		if(PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		else
		{
			GoToMainMenu();
		}
	}
	
	void Update()
	{
		// Refreshes once per whole second: at Time.time 3.2 and 3.9 the value stays 3 and nothing
		// is redrawn, while at 4.0 it is redrawn.
		if(_LastUpdateTime != (int)Time.time)
		{
			// The middle figure counts rooms not listed, such as closed rooms or rooms of another
			// match type.
			InfoText.Text	=	string.Format(Localization.Get(StringName.ServerRoomsInfo), PhotonNetwork.countOfPlayers, 
				PhotonNetwork.countOfRooms - _OpenedRoomsCount, _OpenedRoomsCount);
			
			PingText.Text	=	PhotonNetwork.GetPing() + "ms";
			
			_LastUpdateTime	=	(int)Time.time;
		}
	}
}
