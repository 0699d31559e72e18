// Stand-in for Photon PUN's PhotonPlayer (the networking library is not on this machine): a player of the
// room with its number, name and custom properties. One process has one human player, the local one.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	readonly bool _IsLocal;
	readonly Hashtable _CustomProperties = new Hashtable();

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		_IsLocal = isLocal;
		ID = id;
		this.name = name;
	}

	/// <summary>The player's number in the room (the local player is 1 offline).</summary>
	public int ID { get; internal set; }
	public string name { get; set; }
	public bool isLocal { get { return _IsLocal; } }
	public bool isMasterClient { get { return ReferenceEquals(PhotonNetwork.masterClient, this); } }

	/// <summary>The player's own table: changing it directly changes the player only locally.</summary>
	public Hashtable customProperties { get { return _CustomProperties; } }

	/// <summary>Merges the given properties into the player's (a null value removes its key). The local
	/// player's properties change at once.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		_CustomProperties.Merge(propertiesToSet);
	}

	/// <summary>The player of the current player list with that number, or null.</summary>
	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			if (p.ID == ID) return p;
		return null;
	}
}
