// Stand-in for Photon PUN's PhotonNetwork and NetworkingPeer (the networking library is not on this machine):
// offline mode, where this process is the master client, its room and its one local player; the connection
// to the in-process master server (PhotonMasterServer) with its lobby and rooms; the network callbacks,
// delivered by method name; the views by number, PhotonNetwork.Instantiate/Destroy and the local delivery
// of RPCs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	/// <summary>View numbers per owner: player n owns n*1000+1 .. n*1000+999, scene views 1..999.</summary>
	const int MaxViewIds = 1000;
	/// <summary>The local player's number offline and outside rooms.</summary>
	const int OwnID = 1;

	static readonly PhotonPlayer _LocalPlayer = new PhotonPlayer(true, OwnID, "");
	static readonly Dictionary<int, PhotonView> _Views = new Dictionary<int, PhotonView>();
	static readonly Dictionary<int, int> _LastViewNumber = new Dictionary<int, int>();
	static readonly Dictionary<string, MethodInfo> _RpcMethods = new Dictionary<string, MethodInfo>();
	static readonly NetworkingPeer _Peer = new NetworkingPeer();
	static readonly Queue<KeyValuePair<string, object[]>> _Messages = new Queue<KeyValuePair<string, object[]>>();
	static bool _Delivering;
	static bool _OfflineMode;
	static bool _Connected;
	static bool _InLobby;
	static Room _Room;

	/// <summary>The objects whose MonoBehaviours get the network callbacks; null or empty: every MonoBehaviour of
	/// the active objects.</summary>
	public static HashSet<GameObject> SendMonoMessageTargets;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static bool isMessageQueueRunning = true;
	/// <summary>Whether connecting to the master server also joins its lobby (OnJoinedLobby) instead of stopping
	/// at the master (OnConnectedToMaster).</summary>
	public static bool autoJoinLobby = true;
	/// <summary>Kept for the caller; nothing is lost on the way to the in-process master.</summary>
	public static int MaxResendsBeforeDisconnect = 5;

	/// <summary>Offline the process plays alone as the master client, without a server. Turning the mode on or
	/// off leaves the current room; it cannot be turned on while connected to the master server.</summary>
	public static bool offlineMode
	{
		get { return _OfflineMode; }
		set
		{
			if (_OfflineMode == value) return;
			if (value && _Connected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			_OfflineMode = value;
			_Room = null;
		}
	}

	public static bool connected { get { return _OfflineMode || _Connected; } }
	/// <summary>Connected to the master server and in its lobby (not in a room).</summary>
	public static bool insideLobby { get { return _Connected && _InLobby && _Room == null; } }
	public static PhotonPlayer player { get { return _LocalPlayer; } }
	/// <summary>Offline the local player; online the player of the room with the lowest number; null outside rooms.</summary>
	public static PhotonPlayer masterClient
	{
		get
		{
			if (_OfflineMode) return _LocalPlayer;
			return _Room == null ? null : _Room.MasterClient;
		}
	}
	public static bool isMasterClient { get { return ReferenceEquals(masterClient, _LocalPlayer); } }
	/// <summary>The players of the online room by number; otherwise the local player alone.</summary>
	public static PhotonPlayer[] playerList
	{
		get { return _Room != null && !_OfflineMode ? _Room.Players : new[] { _LocalPlayer }; }
	}
	public static Room room { get { return _Room; } }
	public static bool inRoom { get { return _Room != null; } }
	/// <summary>The players on the master server, in rooms or not (0 when not connected to it).</summary>
	public static int countOfPlayers { get { return _Connected ? PhotonMasterServer.CountOfPlayers : 0; } }
	/// <summary>The rooms on the master server (0 when not connected to it).</summary>
	public static int countOfRooms { get { return _Connected ? PhotonMasterServer.CountOfRooms : 0; } }
	/// <summary>The network clock in seconds: the unscaled time of the frame loop (the master runs in this process).</summary>
	public static double time { get { return Time.realtimeSinceStartup; } }
	public static NetworkingPeer networkingPeer { get { return _Peer; } }

	public static int GetPing() { return 0; }

	/// <summary>The clock is local; there is nothing to fetch.</summary>
	public static void FetchServerTimestamp() { }

	/// <summary>Connects to the in-process master server whatever the address: when PhotonMasterServer.Up,
	/// OnConnectedToPhoton, then OnJoinedLobby and OnReceivedRoomListUpdate (autoJoinLobby) or
	/// OnConnectedToMaster; otherwise OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect).</summary>
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
	{
		if (_OfflineMode)
		{
			Debug.LogError("ConnectToMaster() failed: offlineMode is on.");
			return false;
		}
		if (_Connected)
		{
			Debug.LogWarning("ConnectToMaster() was called while already connected.");
			return false;
		}
		if (!PhotonMasterServer.Up)
		{
			SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
			return true;
		}
		_Connected = true;
		SendMonoMessage("OnConnectedToPhoton");
		ArriveAtMaster();
		return true;
	}

	/// <summary>On the master server after connecting or leaving a room: into the lobby or not.</summary>
	static void ArriveAtMaster()
	{
		if (!_Connected || _Room != null) return;
		_InLobby = autoJoinLobby;
		if (_InLobby)
		{
			SendMonoMessage("OnJoinedLobby");
			if (insideLobby) SendMonoMessage("OnReceivedRoomListUpdate");
		}
		else SendMonoMessage("OnConnectedToMaster");
	}

	/// <summary>The rooms the lobby lists (copies with the lobby properties); empty outside the lobby.</summary>
	public static RoomInfo[] GetRoomList()
	{
		return insideLobby ? PhotonMasterServer.Listing() : new RoomInfo[0];
	}

	/// <summary>Offline: makes the offline room at once. Online: makes the room on the master server and joins
	/// it as its master client (OnCreatedRoom, OnJoinedRoom), or OnPhotonCreateRoomFailed when the name is
	/// taken.</summary>
	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, TypedLobby.Default); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		if (_OfflineMode)
		{
			EnterOfflineRoom(new Room(roomName, roomOptions));
			return true;
		}
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		Room created = PhotonMasterServer.Create(roomName, roomOptions);
		if (created == null)
		{
			SendMonoMessage("OnPhotonCreateRoomFailed", (short)32766, "A game with the specified id already exist.");
			return true;
		}
		Enter(created);
		SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
		return true;
	}

	/// <summary>Offline: joining a room makes the offline room of that name. Online: joins the room of the
	/// master server (OnJoinedRoom), or OnPhotonJoinRoomFailed when it is missing, closed or full.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		if (_OfflineMode)
		{
			EnterOfflineRoom(new Room(roomName, null));
			return true;
		}
		Room found = PhotonMasterServer.FindRoom(roomName);
		if (found == null) SendMonoMessage("OnPhotonJoinRoomFailed", (short)32758, "Game does not exist");
		else if (!found._Open) SendMonoMessage("OnPhotonJoinRoomFailed", (short)32764, "Game closed");
		else if (IsFull(found)) SendMonoMessage("OnPhotonJoinRoomFailed", (short)32765, "Game full");
		else
		{
			Enter(found);
			SendMonoMessage("OnJoinedRoom");
		}
		return true;
	}

	/// <summary>Offline: makes the offline room. Online: joins the first open, visible room that is not full
	/// whose lobby properties equal every expected one (enums and integers by value) and, unless
	/// expectedMaxPlayers is 0, whose maxPlayers is that (OnJoinedRoom), or OnPhotonRandomJoinFailed.</summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!CanEnterRoom("JoinRandomRoom")) return false;
		if (_OfflineMode)
		{
			EnterOfflineRoom(new Room("offline room", null));
			return true;
		}
		Room found = PhotonMasterServer.Rooms.FirstOrDefault(r => r._Open && r._Visible && !IsFull(r)
			&& (expectedMaxPlayers == 0 || r._MaxPlayers == expectedMaxPlayers)
			&& Matches(r.Listing().customProperties, expectedCustomRoomProperties));
		if (found == null) SendMonoMessage("OnPhotonRandomJoinFailed", (short)32760, "No match found");
		else
		{
			Enter(found);
			SendMonoMessage("OnJoinedRoom");
		}
		return true;
	}

	static bool CanEnterRoom(string operation)
	{
		if (!connected)
		{
			Debug.LogError(operation + " failed: there is no connection to a master server.");
			return false;
		}
		if (_Room != null)
		{
			Debug.LogError(operation + " failed: already in the room '" + _Room.name + "'.");
			return false;
		}
		return true;
	}

	static bool IsFull(Room r) { return r._MaxPlayers > 0 && r._Players.Count >= r._MaxPlayers; }

	static bool Matches(Hashtable properties, Hashtable expected)
	{
		if (expected == null) return true;
		foreach (KeyValuePair<object, object> pair in expected)
		{
			object value = properties[pair.Key];
			if (Equals(value, pair.Value)) continue;
			if (IsWhole(value) && IsWhole(pair.Value) && Convert.ToInt64(value) == Convert.ToInt64(pair.Value)) continue;
			return false;
		}
		return true;
	}

	static bool IsWhole(object value)
	{
		if (value == null) return false;
		Type t = value.GetType();
		if (t.IsEnum) return true;
		switch (Type.GetTypeCode(t))
		{
			case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
			case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64:
				return true;
			default:
				return false;
		}
	}

	static void EnterOfflineRoom(Room offlineRoom)
	{
		offlineRoom._Players.Add(_LocalPlayer);
		_Room = offlineRoom;
	}

	static void Enter(Room target)
	{
		_Room = target;
		_InLobby = false;
		PhotonMasterServer.Join(target, _LocalPlayer);
	}

	/// <summary>Takes the local player out of its online room (the room closes when it is empty).</summary>
	static void Exit()
	{
		Room left = _Room;
		_Room = null;
		PhotonMasterServer.Leave(left, _LocalPlayer);
		_LocalPlayer.ID = OwnID;
	}

	/// <summary>Leaves the room (OnLeftRoom). Online the player is back on the master server: OnJoinedLobby and
	/// OnReceivedRoomListUpdate (autoJoinLobby), or OnConnectedToMaster.</summary>
	public static bool LeaveRoom()
	{
		if (_Room == null)
		{
			Debug.LogError("LeaveRoom() failed: not in a room.");
			return false;
		}
		if (_OfflineMode) _Room = null;
		else Exit();
		SendMonoMessage("OnLeftRoom");
		if (!_OfflineMode) ArriveAtMaster();
		return true;
	}

	/// <summary>Ends the connection: OnLeftRoom when in a room (connected is already false then), then
	/// OnDisconnectedFromPhoton. Offline it ends offline mode the same way.</summary>
	public static void Disconnect()
	{
		if (!connected) return;
		bool wasInRoom = _Room != null;
		if (_OfflineMode)
		{
			_OfflineMode = false;
			_Room = null;
		}
		else
		{
			if (wasInRoom) Exit();
			_Connected = false;
			_InLobby = false;
		}
		if (wasInRoom) SendMonoMessage("OnLeftRoom");
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	/// <summary>The master client sends a player of its room away: a remote player leaves the room
	/// (OnPhotonPlayerDisconnected); the local player disconnects.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient)
		{
			Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
			return false;
		}
		if (kickPlayer == null)
		{
			Debug.LogError("CloseConnection: No such player connected!");
			return false;
		}
		if (kickPlayer.isLocal) Disconnect();
		else PhotonMasterServer.RemovePlayer(kickPlayer);
		return true;
	}

	/// <summary>The lobby's list changed: a client in the lobby gets OnReceivedRoomListUpdate.</summary>
	internal static void RoomListChanged()
	{
		if (insideLobby) SendMonoMessage("OnReceivedRoomListUpdate");
	}

	/// <summary>Delivers a network callback by method name to the MonoBehaviours of SendMonoMessageTargets (or,
	/// when that is null or empty, of every active object), read when the callback is delivered. A receiver
	/// may take no parameter or one: the argument when there is one, the arguments as an object[] when there
	/// are more. A callback raised while another is delivered waits until that one is done.</summary>
	internal static void SendMonoMessage(string methodName, params object[] args)
	{
		_Messages.Enqueue(new KeyValuePair<string, object[]>(methodName, args ?? new object[0]));
		if (_Delivering) return;
		_Delivering = true;
		try
		{
			while (_Messages.Count > 0) Deliver(_Messages.Dequeue());
		}
		finally
		{
			_Delivering = false;
			_Messages.Clear();
		}
	}

	static void Deliver(KeyValuePair<string, object[]> message)
	{
		object[] args = message.Value;
		object value = args.Length == 0 ? null : args.Length == 1 ? args[0] : args;
		IEnumerable<MonoBehaviour> receivers;
		if (SendMonoMessageTargets == null || SendMonoMessageTargets.Count == 0)
			receivers = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
		else
			receivers = SendMonoMessageTargets.Where(go => go != null && go.activeInHierarchy)
				.SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
		foreach (MonoBehaviour mb in receivers)
		{
			if (mb == null || !mb.gameObject.activeInHierarchy) continue;
			MethodInfo m = Engine.FindMethod(mb.GetType(), message.Key);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
			{
				Engine.Invoke(mb, m, null);
				continue;
			}
			Type p = ps[0].ParameterType;
			if (value == null ? p.IsValueType : !p.IsInstanceOfType(value))
			{
				Debug.LogError(mb.GetType().Name + "." + message.Key + " takes " + p.Name + ", but the callback brings " + (value == null ? "nothing" : value.GetType().Name) + ".");
				continue;
			}
			Engine.Invoke(mb, m, new[] { value });
		}
	}

	/// <summary>Instantiates the prefab that Resources.Load finds under prefabName, gives each of its views a fresh
	/// number owned by the local player and the data, and sends OnPhotonInstantiate to the new object.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		if (prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
		int instantiationId = 0;
		foreach (PhotonView view in views)
		{
			view.viewID = AllocateViewID(_LocalPlayer.ID);
			if (instantiationId == 0) instantiationId = view.viewID;
			view._OwnerID = _LocalPlayer.ID;
			view.instantiationId = instantiationId;
			view.instantiationData = data;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(_LocalPlayer, time, views[0]), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	/// <summary>Destroys an object and forgets its views at once (GetPhotonView no longer finds them).</summary>
	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		foreach (PhotonView view in targetGo.GetComponentsInChildren<PhotonView>(true)) Unregister(view);
		UnityEngine.Object.Destroy(targetGo);
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView != null) Destroy(targetView.gameObject);
	}

	/// <summary>Gives a view number back. A number is free again as soon as its view is destroyed, so only a
	/// number still held by a live view is forgotten here.</summary>
	public static void UnAllocateViewID(int viewID)
	{
		PhotonView view;
		if (_Views.TryGetValue(viewID, out view) && view == null) _Views.Remove(viewID);
	}

	/// <summary>Back to the state at start-up: online mode, not connected, no room, no views, a local player
	/// without name or properties, an empty master server that is up and a chat server without channels. For
	/// Engine.Reset (the engine forgets its objects without destroying them).</summary>
	internal static void Reset()
	{
		_OfflineMode = false;
		_Connected = false;
		_InLobby = false;
		_Room = null;
		_Messages.Clear();
		_Delivering = false;
		_LocalPlayer.ID = OwnID;
		autoJoinLobby = true;
		MaxResendsBeforeDisconnect = 5;
		PhotonMasterServer.Reset();
		ExitGames.Client.Photon.Chat.ChatServer.Reset();
		_Views.Clear();
		_LastViewNumber.Clear();
		_LocalPlayer.name = "";
		_LocalPlayer.customProperties.Clear();
		SendMonoMessageTargets = null;
		sendRate = 20;
		sendRateOnSerialize = 10;
		isMessageQueueRunning = true;
	}

	internal static int AllocateSceneViewID() { return AllocateViewID(0); }

	/// <summary>The next number of the owner's range that no live view holds.</summary>
	static int AllocateViewID(int ownerId)
	{
		int last;
		_LastViewNumber.TryGetValue(ownerId, out last);
		for (int i = 1; i < MaxViewIds; i++)
		{
			int number = (last + i - 1) % (MaxViewIds - 1) + 1;
			int id = ownerId * MaxViewIds + number;
			if (FindView(id) != null) continue;
			_LastViewNumber[ownerId] = number;
			return id;
		}
		throw new InvalidOperationException("AllocateViewID() failed: all " + (MaxViewIds - 1) + " view numbers of owner " + ownerId + " are in use.");
	}

	/// <summary>Records the view under its number; false when another live view already holds the number
	/// (logged if complain).</summary>
	internal static bool Register(PhotonView view, bool complain)
	{
		if (view.viewID == 0 || view.gameObject._IsAsset) return false;
		PhotonView holder = FindView(view.viewID);
		if (holder != null && !ReferenceEquals(holder, view))
		{
			if (complain) Debug.LogError("PhotonView ID duplicate found: " + view.viewID + " (" + view.gameObject.name + " and " + holder.gameObject.name + ").");
			return false;
		}
		_Views[view.viewID] = view;
		return true;
	}

	internal static void Unregister(PhotonView view)
	{
		PhotonView holder;
		if (_Views.TryGetValue(view.viewID, out holder) && ReferenceEquals(holder, view)) _Views.Remove(view.viewID);
	}

	/// <summary>The live view with that number, or null.</summary>
	internal static PhotonView FindView(int viewID)
	{
		PhotonView view;
		if (!_Views.TryGetValue(viewID, out view)) return null;
		if (view != null) return view;
		_Views.Remove(viewID);
		return null;
	}

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		bool runHere;
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
				runHere = true;
				break;
			case PhotonTargets.MasterClient:
				runHere = isMasterClient;
				break;
			default:
				runHere = false; // Others and OthersBuffered: only other players' processes run them.
				break;
		}
		if (runHere) ExecuteRPC(view, methodName, parameters, _LocalPlayer);
	}

	internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (targetPlayer == null)
		{
			Debug.LogError("RPC " + methodName + " was sent to no player (null).");
			return;
		}
		if (targetPlayer.isLocal) ExecuteRPC(view, methodName, parameters, _LocalPlayer);
	}

	/// <summary>Calls the [RPC] method of that name on each component of the view's object whose parameters
	/// take the arguments (a last PhotonMessageInfo parameter is filled in).</summary>
	static void ExecuteRPC(PhotonView view, string methodName, object[] parameters, PhotonPlayer sender)
	{
		if (view == null) return;
		object[] args = parameters ?? new object[0];
		PhotonMessageInfo info = null;
		bool found = false;
		foreach (MonoBehaviour mb in view.gameObject.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = FindRpcMethod(mb.GetType(), methodName, args);
			if (m == null) continue;
			found = true;
			object[] callArgs = args;
			if (m.GetParameters().Length > args.Length)
			{
				if (info == null) info = new PhotonMessageInfo(sender, time, view);
				callArgs = args.Concat(new object[] { info }).ToArray();
			}
			Engine.Invoke(mb, m, callArgs);
		}
		if (!found)
		{
			string types = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes (" + types + ") on " + view.gameObject.name + ".");
		}
	}

	/// <summary>The most derived [RPC] method of that name whose parameters take the arguments, private ones of
	/// base classes included; an override is found once, at its most derived declaration.</summary>
	static MethodInfo FindRpcMethod(Type type, string methodName, object[] args)
	{
		string key = type.FullName + "::" + methodName + "(" + string.Join(",", args.Select(a => a == null ? "null" : a.GetType().FullName)) + ")";
		MethodInfo found;
		if (_RpcMethods.TryGetValue(key, out found)) return found;
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodName && Attribute.IsDefined(m, typeof(UnityEngine.RPC), true) && Takes(m.GetParameters(), args))
				{
					found = m;
					break;
				}
		_RpcMethods[key] = found;
		return found;
	}

	static bool Takes(ParameterInfo[] ps, object[] args)
	{
		int count = ps.Length;
		if (count == args.Length + 1 && ps[count - 1].ParameterType == typeof(PhotonMessageInfo)) count--;
		else if (count != args.Length) return false;
		for (int i = 0; i < count; i++)
		{
			Type p = ps[i].ParameterType;
			if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}
}

/// <summary>The connection's view table.</summary>
public class NetworkingPeer
{
	internal NetworkingPeer() { }

	/// <summary>The live view with that number, or null (also for -1).</summary>
	public PhotonView GetPhotonView(int viewID) { return PhotonNetwork.FindView(viewID); }
}
