// Stand-in for the Photon Chat client (ExitGames.Client.Photon.Chat; the chat service is not reachable from
// this machine): a client of the in-process chat server (ChatServer) that connects with a user id and name,
// subscribes to channels and publishes text. As with the real client, the answers come to its listener only
// from Service(), which its owner calls each frame.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { Disconnected, Connecting, Connected }

	/// <summary>What the client's owner hears, always from within ChatClient.Service().</summary>
	public interface IChatClientListener
	{
		/// <summary>The client is connected and may subscribe and publish.</summary>
		void OnConnected();
		/// <summary>The client is disconnected: by Disconnect, or because the chat server is down.</summary>
		void OnDisconnected();
		void OnSubscribed(string[] channels);
		/// <summary>Messages of a channel, oldest first: new ones, or the channel's last ones after Subscribe.</summary>
		void OnGetMessages(string channelName, ChatMessage[] messages);
	}

	/// <summary>One published message with its sender.</summary>
	public class ChatMessage
	{
		public readonly string SenderId;
		public readonly string SenderName;
		public readonly string Text;

		internal ChatMessage(string senderId, string senderName, string text)
		{
			SenderId = senderId;
			SenderName = senderName;
			Text = text;
		}
	}

	public class ChatClient
	{
		readonly IChatClientListener _Listener;
		readonly Queue<Action> _Pending = new Queue<Action>();

		public ChatClient(IChatClientListener listener)
		{
			_Listener = listener;
		}

		public string UserId { get; private set; }
		public string UserName { get; private set; }
		public ChatState State { get; private set; }
		public bool CanChat { get { return State == ChatState.Connected; } }

		/// <summary>Starts connecting; the next Service() brings OnConnected, or OnDisconnected when the chat
		/// server is down. False when the client is already connected or connecting.</summary>
		public bool Connect(string userId, string userName)
		{
			if (State != ChatState.Disconnected) return false;
			UserId = userId;
			UserName = userName;
			State = ChatState.Connecting;
			_Pending.Enqueue(() =>
			{
				if (State != ChatState.Connecting) return;
				if (ChatServer.Up)
				{
					State = ChatState.Connected;
					_Listener.OnConnected();
				}
				else
				{
					State = ChatState.Disconnected;
					_Listener.OnDisconnected();
				}
			});
			return true;
		}

		/// <summary>Leaves every channel; the next Service() brings OnDisconnected (and nothing that was still
		/// waiting).</summary>
		public void Disconnect()
		{
			if (State == ChatState.Disconnected) return;
			ChatServer.Drop(this);
			State = ChatState.Disconnected;
			_Pending.Clear();
			_Pending.Enqueue(_Listener.OnDisconnected);
		}

		/// <summary>Subscribes to the channels: OnSubscribed, then for each channel its last messagesFromHistory
		/// messages (-1: all the server keeps; 0: none). False when not connected.</summary>
		public bool Subscribe(string[] channels, int messagesFromHistory)
		{
			if (!CanChat || channels == null) return false;
			string[] names = (string[])channels.Clone();
			_Pending.Enqueue(() => _Listener.OnSubscribed(names));
			foreach (string channel in names)
			{
				ChatMessage[] history = ChatServer.Subscribe(this, channel, messagesFromHistory);
				if (history.Length > 0) Received(channel, history);
			}
			return true;
		}

		/// <summary>Publishes the text on the channel: every client subscribed to it, this one too, gets it. False
		/// when not connected.</summary>
		public bool PublishMessage(string channelName, string message)
		{
			if (!CanChat) return false;
			ChatServer.Publish(channelName, new ChatMessage(UserId, UserName, message));
			return true;
		}

		/// <summary>Delivers to the listener what has arrived since the last call.</summary>
		public void Service()
		{
			int count = _Pending.Count;
			for (int i = 0; i < count && _Pending.Count > 0; i++) _Pending.Dequeue()();
		}

		/// <summary>Messages of a channel for the next Service().</summary>
		internal void Received(string channelName, ChatMessage[] messages)
		{
			_Pending.Enqueue(() => _Listener.OnGetMessages(channelName, messages));
		}
	}

	/// <summary>Not a Photon type: the in-process chat server that ChatClient talks to. It keeps the channels, their
	/// subscribers and their last HistoryLength messages. The player and the tests switch it off or on.</summary>
	public static class ChatServer
	{
		class Channel
		{
			public readonly List<ChatClient> Subscribers = new List<ChatClient>();
			public readonly List<ChatMessage> History = new List<ChatMessage>();
		}

		static readonly Dictionary<string, Channel> _Channels = new Dictionary<string, Channel>();

		/// <summary>Whether a client can connect. On at start.</summary>
		public static bool Up = true;
		/// <summary>How many of the last messages a channel keeps.</summary>
		public static int HistoryLength = 100;

		/// <summary>The messages the channel keeps, oldest first.</summary>
		public static ChatMessage[] GetHistory(string channelName)
		{
			Channel channel;
			return _Channels.TryGetValue(channelName, out channel) ? channel.History.ToArray() : new ChatMessage[0];
		}

		static Channel Get(string name)
		{
			Channel channel;
			if (!_Channels.TryGetValue(name, out channel)) _Channels[name] = channel = new Channel();
			return channel;
		}

		internal static ChatMessage[] Subscribe(ChatClient client, string channelName, int messagesFromHistory)
		{
			Channel channel = Get(channelName);
			if (!channel.Subscribers.Contains(client)) channel.Subscribers.Add(client);
			int count = messagesFromHistory < 0 ? channel.History.Count : Math.Min(messagesFromHistory, channel.History.Count);
			return channel.History.GetRange(channel.History.Count - count, count).ToArray();
		}

		internal static void Publish(string channelName, ChatMessage message)
		{
			Channel channel = Get(channelName);
			channel.History.Add(message);
			int keep = Math.Max(0, HistoryLength);
			if (channel.History.Count > keep) channel.History.RemoveRange(0, channel.History.Count - keep);
			ChatMessage[] one = { message };
			foreach (ChatClient client in channel.Subscribers) client.Received(channelName, one);
		}

		internal static void Drop(ChatClient client)
		{
			foreach (Channel channel in _Channels.Values) channel.Subscribers.Remove(client);
		}

		internal static void Reset()
		{
			_Channels.Clear();
			Up = true;
			HistoryLength = 100;
		}
	}
}
