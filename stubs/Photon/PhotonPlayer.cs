// Stand-in for Photon PUN's PhotonPlayer (the networking library is not on this machine): a player of the
// room with its number, name and custom properties. One process has one human player, the local one; the
// others are remote players that the in-process master server holds.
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

	/// <summary>The player's number in the room (the local player is 1 offline and outside rooms).</summary>
	public int ID { get; internal set; }
	public string name { get; set; }
	public bool isLocal { get { return _IsLocal; } }
	public bool isMasterClient { get { return ReferenceEquals(PhotonNetwork.masterClient, this); } }

	/// <summary>The player's own table: changing it directly changes the player only locally.</summary>
	public Hashtable customProperties { get { return _CustomProperties; } }

	/// <summary>Merges the given properties into the player's (a null value removes its key) at once. For a
	/// player of the online room this process is in, OnPhotonPlayerPropertiesChanged gets {player, properties}.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		_CustomProperties.Merge(propertiesToSet);
		if (PhotonNetwork.inRoom && !PhotonNetwork.offlineMode && System.Array.IndexOf(PhotonNetwork.playerList, this) >= 0)
			PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, propertiesToSet ?? new Hashtable());
	}

	/// <summary>The player of the current player list with that number, or null.</summary>
	public static PhotonPlayer Find(int ID)
	{
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			if (p.ID == ID) return p;
		return null;
	}
}
