// Stand-in for Photon PUN's PhotonStream, PhotonMessageInfo, PhotonTargets and IPunObservable (the networking
// library is not on this machine). Offline nothing is streamed; the stream only carries values in order.
using System.Collections.Generic;

/// <summary>Who runs an RPC: All and MasterClient run here at once when this process is the master; Others
/// go to the other players only.</summary>
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>The values an observed component writes for the others, or the values it reads from its owner.</summary>
public class PhotonStream
{
	readonly bool _Write;
	readonly List<object> _Data;
	int _ReadIndex;

	internal PhotonStream(bool write, object[] incoming)
	{
		_Write = write;
		_Data = incoming == null ? new List<object>() : new List<object>(incoming);
	}

	public bool isWriting { get { return _Write; } }
	public bool isReading { get { return !_Write; } }

	public void SendNext(object obj)
	{
		if (!_Write) { UnityEngine.Debug.LogError("Error: you cannot write/send to this stream as it's not in writing mode (isReading)."); return; }
		_Data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (_Write) { UnityEngine.Debug.LogError("Error: you cannot read this stream as it's not in reading mode (isWriting)."); return null; }
		return _ReadIndex < _Data.Count ? _Data[_ReadIndex++] : null;
	}

	internal object[] ToArray() { return _Data.ToArray(); }
}

/// <summary>Who sent an RPC, instantiation or update, and when (PhotonNetwork.time of the sending).</summary>
public class PhotonMessageInfo
{
	readonly double _Timestamp;
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	internal PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		sender = player;
		_Timestamp = timestamp;
		photonView = view;
	}

	public double timestamp { get { return _Timestamp; } }
}
