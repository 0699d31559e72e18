// Stand-in for Photon PUN's PhotonNetwork and NetworkingPeer (the networking library is not on this machine):
// offline mode, where this process is the master client, its room and its one local player, the views by
// number, PhotonNetwork.Instantiate/Destroy and the local delivery of RPCs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class PhotonNetwork
{
	/// <summary>View numbers per owner: player n owns n*1000+1 .. n*1000+999, scene views 1..999.</summary>
	const int MaxViewIds = 1000;

	static readonly PhotonPlayer _LocalPlayer = new PhotonPlayer(true, 1, "");
	static readonly List<PhotonPlayer> _Players = new List<PhotonPlayer> { _LocalPlayer };
	static readonly Dictionary<int, PhotonView> _Views = new Dictionary<int, PhotonView>();
	static readonly Dictionary<int, int> _LastViewNumber = new Dictionary<int, int>();
	static readonly Dictionary<string, MethodInfo> _RpcMethods = new Dictionary<string, MethodInfo>();
	static readonly NetworkingPeer _Peer = new NetworkingPeer();
	static bool _OfflineMode;
	static Room _Room;
	static PhotonPlayer _MasterClient;

	/// <summary>Objects that get the network callbacks in addition to the MonoBehaviours of the scene.</summary>
	public static HashSet<GameObject> SendMonoMessageTargets;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static bool isMessageQueueRunning = true;

	/// <summary>Offline the process plays alone as the master client, without a server. Turning the mode on or
	/// off leaves the current room.</summary>
	public static bool offlineMode
	{
		get { return _OfflineMode; }
		set
		{
			if (_OfflineMode == value) return;
			_OfflineMode = value;
			_Room = null;
			_MasterClient = null;
		}
	}

	public static bool connected { get { return _OfflineMode; } }
	public static PhotonPlayer player { get { return _LocalPlayer; } }
	public static PhotonPlayer masterClient { get { return _OfflineMode ? _LocalPlayer : _MasterClient; } }
	public static bool isMasterClient { get { return ReferenceEquals(masterClient, _LocalPlayer); } }
	public static PhotonPlayer[] playerList { get { return _Players.ToArray(); } }
	public static Room room { get { return _Room; } }
	public static bool inRoom { get { return _Room != null; } }
	/// <summary>The network clock in seconds; offline the unscaled time of the frame loop.</summary>
	public static double time { get { return Time.realtimeSinceStartup; } }
	public static NetworkingPeer networkingPeer { get { return _Peer; } }

	public static int GetPing() { return 0; }

	/// <summary>Offline: makes the offline room at once. Online rooms come from the master server.</summary>
	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, TypedLobby.Default); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!_OfflineMode)
		{
			Debug.LogError("CreateRoom failed: there is no connection to a master server.");
			return false;
		}
		if (_Room != null)
		{
			Debug.LogError("CreateRoom failed: already in the room '" + _Room.name + "'.");
			return false;
		}
		_Room = new Room(roomName, roomOptions);
		return true;
	}

	/// <summary>Offline: joining a room makes the offline room of that name.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!_OfflineMode)
		{
			Debug.LogError("JoinRoom failed: there is no connection to a master server.");
			return false;
		}
		if (_Room != null)
		{
			Debug.LogError("JoinRoom failed: already in the room '" + _Room.name + "'.");
			return false;
		}
		_Room = new Room(roomName, null);
		return true;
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

	/// <summary>Back to the state at start-up: online mode, no room, no views, a local player without name or
	/// properties. For Engine.Reset (the engine forgets its objects without destroying them).</summary>
	internal static void Reset()
	{
		_OfflineMode = false;
		_Room = null;
		_MasterClient = null;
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
