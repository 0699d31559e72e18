// Stand-in for Photon PUN's RoomInfo, Room, RoomOptions and TypedLobby (the networking library is not on this
// machine): a room of the in-process master server with its players and custom properties, the copy of it
// that the lobby lists, and the offline room.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

/// <summary>A room as the lobby lists it: a copy taken when the list was asked for, holding only the custom
/// properties that the room shows in the lobby.</summary>
public class RoomInfo
{
	internal bool _Open = true;
	internal bool _Visible = true;
	internal int _MaxPlayers;
	internal int _PlayerCount;
	internal readonly Hashtable _CustomProperties = new Hashtable();

	internal RoomInfo(string roomName)
	{
		name = roomName;
	}

	public string name { get; internal set; }
	public bool open { get { return _Open; } }
	public bool visible { get { return _Visible; } }
	/// <summary>0 means no limit.</summary>
	public int maxPlayers { get { return _MaxPlayers; } }
	public virtual int playerCount { get { return _PlayerCount; } }
	public Hashtable customProperties { get { return _CustomProperties; } }
}

/// <summary>The room itself: the master server's, which is also PhotonNetwork.room while this process is in
/// it. Changing open, visible or the properties through SetCustomProperties updates the lobby list and, in
/// the room this process is in, raises OnPhotonCustomRoomPropertiesChanged.</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> _Players = new List<PhotonPlayer>();
	/// <summary>The keys of the custom properties that the lobby lists; null lists them all.</summary>
	internal string[] _LobbyKeys;
	internal int _NextPlayerID = 1;

	internal Room(string roomName, RoomOptions options) : base(roomName)
	{
		if (options == null) return;
		_Open = options.isOpen;
		_Visible = options.isVisible;
		_MaxPlayers = options.maxPlayers;
		_CustomProperties.Merge(options.customRoomProperties);
		_LobbyKeys = options.customRoomPropertiesForLobby ?? new string[0];
	}

	public new bool open
	{
		get { return _Open; }
		set
		{
			_Open = value;
			PhotonMasterServer.RoomChanged(this);
		}
	}

	public new bool visible
	{
		get { return _Visible; }
		set
		{
			_Visible = value;
			PhotonMasterServer.RoomChanged(this);
		}
	}

	public new int maxPlayers
	{
		get { return _MaxPlayers; }
		set
		{
			_MaxPlayers = value;
			PhotonMasterServer.RoomChanged(this);
		}
	}

	public override int playerCount { get { return _Players.Count; } }

	/// <summary>Merges the given properties into the room's (a null value removes its key) and tells the room
	/// and the lobby.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		_CustomProperties.Merge(propertiesToSet);
		PhotonMasterServer.RoomChanged(this);
		if (ReferenceEquals(PhotonNetwork.room, this) && !PhotonNetwork.offlineMode)
			PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet ?? new Hashtable());
	}

	/// <summary>The player of the room with the lowest number, or null when the room is empty.</summary>
	internal PhotonPlayer MasterClient
	{
		get { return _Players.OrderBy(p => p.ID).FirstOrDefault(); }
	}

	/// <summary>The players by number.</summary>
	internal PhotonPlayer[] Players { get { return _Players.OrderBy(p => p.ID).ToArray(); } }

	/// <summary>What the lobby lists of the room now.</summary>
	internal RoomInfo Listing()
	{
		RoomInfo info = new RoomInfo(name);
		info._Open = _Open;
		info._Visible = _Visible;
		info._MaxPlayers = _MaxPlayers;
		info._PlayerCount = _Players.Count;
		foreach (KeyValuePair<object, object> pair in _CustomProperties)
			if (_LobbyKeys == null || _LobbyKeys.Contains(pair.Key as string)) info._CustomProperties[pair.Key] = pair.Value;
		return info;
	}
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	/// <summary>The keys of customRoomProperties that the lobby lists with the room.</summary>
	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}
