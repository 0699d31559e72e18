// Stand-in for Photon PUN's Room, RoomOptions and TypedLobby (the networking library is not on this machine):
// the room this process is in, with its custom properties. Offline mode has a room of its own.
using ExitGames.Client.Photon;

public class Room
{
	readonly Hashtable _CustomProperties = new Hashtable();

	internal Room(string roomName, RoomOptions options)
	{
		name = roomName;
		if (options == null) return;
		open = options.isOpen;
		visible = options.isVisible;
		maxPlayers = options.maxPlayers;
		_CustomProperties.Merge(options.customRoomProperties);
	}

	public string name { get; internal set; }
	public bool open { get; set; } = true;
	public bool visible { get; set; } = true;
	/// <summary>0 means no limit.</summary>
	public int maxPlayers { get; set; }
	public Hashtable customProperties { get { return _CustomProperties; } }

	/// <summary>Merges the given properties into the room's (a null value removes its key).</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		_CustomProperties.Merge(propertiesToSet);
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
