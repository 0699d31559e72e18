using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

/// <summary>
/// The lobby chat: one channel shared by every player, over the chat service. It lives across scenes and keeps
/// the messages it got, so a dialog shown again can be filled with them.
/// </summary>
public class PhotonChat : MonoBehaviour, IChatClientListener
{
	public const string Channel = "Lobby";

	private static PhotonChat _Instance;

	public System.Action<string, string, string> GetMessageEvent;
	public System.Action ConnectedEvent;
	public System.Action DisconnectedEvent;

	private ChatClient _Client;
	private bool _Failed;
	private bool _Disconnecting;
	private readonly List<ChatMessage> _Messages = new List<ChatMessage>();

	public static PhotonChat Instance
	{
		get
		{
			if (_Instance == null)
			{
				var go = new GameObject("PhotonChat");
				DontDestroyOnLoad(go);
				_Instance = go.AddComponent<PhotonChat>();
				_Instance._Client = new ChatClient(_Instance);
			}
			return _Instance;
		}
	}

	/// <summary>
	/// False once a connection failed or was lost.
	/// </summary>
	public bool IsAvailable
	{
		get { return !_Failed; }
	}

	public bool RequireConnect
	{
		get { return _Client.State == ChatState.Disconnected; }
	}

	public void Connect()
	{
		_Client.Connect(ParseLogger.ProfileID, Profile.Instance.Name);
	}

	public void Disconnect()
	{
		if (_Client.State == ChatState.Disconnected)
		{
			return;
		}
		_Disconnecting = true;
		_Client.Disconnect();
		_Messages.Clear();
	}

	public void SendChatMessage(string message)
	{
		_Client.PublishMessage(Channel, message);
	}

	/// <summary>
	/// Hands every kept message to GetMessageEvent again, oldest first.
	/// </summary>
	public void RequestFill()
	{
		for (int i = 0; i < _Messages.Count; i++)
		{
			Deliver(_Messages[i]);
		}
	}

	private void Update()
	{
		_Client.Service();
	}

	private void Deliver(ChatMessage message)
	{
		if (GetMessageEvent != null)
		{
			GetMessageEvent(message.SenderId, message.SenderName, message.Text);
		}
	}

	#region IChatClientListener

	public void OnConnected()
	{
		_Failed = false;
		_Client.Subscribe(new[] { Channel }, Config.Data.Chat.MaxMessages);
		if (ConnectedEvent != null)
		{
			ConnectedEvent();
		}
	}

	public void OnDisconnected()
	{
		// A disconnection that was not asked for means the chat cannot be reached.
		_Failed = !_Disconnecting;
		_Disconnecting = false;
		if (DisconnectedEvent != null)
		{
			DisconnectedEvent();
		}
	}

	public void OnSubscribed(string[] channels)
	{
	}

	public void OnGetMessages(string channelName, ChatMessage[] messages)
	{
		for (int i = 0; i < messages.Length; i++)
		{
			_Messages.Add(messages[i]);
			Deliver(messages[i]);
		}
		int max = Config.Data.Chat.MaxMessages + 1;
		if (_Messages.Count > max)
		{
			_Messages.RemoveRange(0, _Messages.Count - max);
		}
	}

	#endregion
}
