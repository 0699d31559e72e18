// Stand-in for the Photon master server (not a client type; no server is reachable from this machine): the
// in-process master that PhotonNetwork.ConnectToMaster reaches at any address. It keeps the rooms of the
// lobby. The player and the tests switch it off or on and put rooms and other players in it.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public static class PhotonMasterServer
{
	static readonly List<Room> _Rooms = new List<Room>();

	/// <summary>Whether ConnectToMaster succeeds; when false it fails with OnFailedToConnectToPhoton. On at start.</summary>
	public static bool Up = true;

	/// <summary>The rooms on the server, in the order they were made.</summary>
	public static Room[] Rooms { get { return _Rooms.ToArray(); } }

	/// <summary>The room of that name, or null.</summary>
	public static Room FindRoom(string name)
	{
		return _Rooms.FirstOrDefault(r => r.name == name);
	}

	/// <summary>Puts a room that other players made on the server: open and visible, all its properties listed in
	/// the lobby, with playerCount remote players numbered from 1 (the first is its master client) that have no
	/// properties. maxPlayers 0 means no limit.</summary>
	public static Room AddRoom(string name, Hashtable properties, int playerCount, int maxPlayers = 0)
	{
		if (FindRoom(name) != null) throw new InvalidOperationException("The master server already has a room named '" + name + "'.");
		Room room = new Room(name, null);
		room._MaxPlayers = maxPlayers;
		room._CustomProperties.Merge(properties);
		for (int i = 0; i < playerCount; i++) AddRemotePlayer(room, null, null);
		_Rooms.Add(room);
		RoomChanged(room);
		return room;
	}

	/// <summary>A remote player with that name and those properties joins the room; the room this process is in
	/// gets OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer AddPlayer(string roomName, string playerName, Hashtable properties)
	{
		Room room = FindRoom(roomName);
		if (room == null) throw new InvalidOperationException("The master server has no room named '" + roomName + "'.");
		PhotonPlayer player = AddRemotePlayer(room, playerName, properties);
		RoomChanged(room);
		if (ReferenceEquals(PhotonNetwork.room, room)) PhotonNetwork.SendMonoMessage("OnPhotonPlayerConnected", player);
		return player;
	}

	/// <summary>A remote player leaves its room: the room this process is in gets OnPhotonPlayerDisconnected, and
	/// OnMasterClientSwitched when the player was its master client. An empty room closes.</summary>
	public static void RemovePlayer(PhotonPlayer player)
	{
		if (player == null || player.isLocal) throw new InvalidOperationException("Only a remote player can be removed; the local player leaves with LeaveRoom or Disconnect.");
		Room room = _Rooms.FirstOrDefault(r => r._Players.Contains(player));
		if (room == null) return;
		PhotonPlayer master = room.MasterClient;
		Leave(room, player);
		if (!ReferenceEquals(PhotonNetwork.room, room)) return;
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerDisconnected", player);
		if (ReferenceEquals(master, player) && room.MasterClient != null) PhotonNetwork.SendMonoMessage("OnMasterClientSwitched", room.MasterClient);
	}

	static PhotonPlayer AddRemotePlayer(Room room, string playerName, Hashtable properties)
	{
		int id = room._NextPlayerID++;
		PhotonPlayer player = new PhotonPlayer(false, id, playerName ?? "Player" + id);
		player.customProperties.Merge(properties);
		room._Players.Add(player);
		return player;
	}

	/// <summary>Opens a room made by CreateRoom; null when the name is taken.</summary>
	internal static Room Create(string name, RoomOptions options)
	{
		if (FindRoom(name) != null) return null;
		Room room = new Room(name, options ?? new RoomOptions());
		_Rooms.Add(room);
		return room;
	}

	/// <summary>Adds the player to the room under the room's next number.</summary>
	internal static void Join(Room room, PhotonPlayer player)
	{
		player.ID = room._NextPlayerID++;
		room._Players.Add(player);
		RoomChanged(room);
	}

	/// <summary>Takes the player out of the room; the room closes when it is empty.</summary>
	internal static void Leave(Room room, PhotonPlayer player)
	{
		bool listed = _Rooms.Contains(room);
		room._Players.Remove(player);
		if (room._Players.Count == 0) _Rooms.Remove(room);
		if (listed) PhotonNetwork.RoomListChanged();
	}

	/// <summary>The players on the server: in rooms, and the local one when it is connected outside a room.</summary>
	internal static int CountOfPlayers
	{
		get { return _Rooms.Sum(r => r._Players.Count) + (PhotonNetwork.connected && !PhotonNetwork.inRoom && !PhotonNetwork.offlineMode ? 1 : 0); }
	}

	internal static int CountOfRooms { get { return _Rooms.Count; } }

	/// <summary>What the lobby lists: the visible rooms.</summary>
	internal static RoomInfo[] Listing()
	{
		return _Rooms.Where(r => r._Visible).Select(r => r.Listing()).ToArray();
	}

	/// <summary>A room changed: a client in the lobby gets the list again. The offline room is not on the server.</summary>
	internal static void RoomChanged(Room room)
	{
		if (_Rooms.Contains(room)) PhotonNetwork.RoomListChanged();
	}

	internal static void Reset()
	{
		_Rooms.Clear();
		Up = true;
	}
}
