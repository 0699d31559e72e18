// Stand-in for Photon PUN's PhotonView (the networking library is not on this machine): the network identity
// of a GameObject and the RPCs sent through it, run by reflection on the [RPC] methods of its components.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	int _ViewID;
	internal int _OwnerID;

	/// <summary>The component whose OnPhotonSerializeView streams this object's state.</summary>
	public Component observed;
	/// <summary>The project's own flag: the owner's client, not the server, streams this object's position.</summary>
	public bool ClientSerialization;

	/// <summary>The number that names this view on every client. A scene view takes one when it wakes if it
	/// has none; PhotonNetwork.Instantiate gives each view of the new object a fresh one.</summary>
	public int viewID
	{
		get { return _ViewID; }
		set
		{
			PhotonNetwork.Unregister(this);
			_ViewID = value;
			PhotonNetwork.Register(this, true);
		}
	}

	/// <summary>The data given to PhotonNetwork.Instantiate (null for scene objects).</summary>
	public object[] instantiationData { get; internal set; }
	/// <summary>The viewID of the first view of the object made by PhotonNetwork.Instantiate; below 1 for scene objects.</summary>
	public int instantiationId { get; internal set; } = -1;

	/// <summary>The player that instantiated the object; null for a scene object (the master client runs those).</summary>
	public PhotonPlayer owner { get { return _OwnerID == 0 ? null : PhotonPlayer.Find(_OwnerID); } }
	public bool isMine
	{
		get { return _OwnerID == 0 ? PhotonNetwork.isMasterClient : PhotonNetwork.player.ID == _OwnerID; }
	}

	void Awake()
	{
		if (_ViewID == 0 || !PhotonNetwork.Register(this, false)) viewID = PhotonNetwork.AllocateSceneViewID();
	}

	void OnDestroy()
	{
		PhotonNetwork.Unregister(this);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
	}
}
