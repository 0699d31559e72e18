// Stand-in for Photon PUN's DisconnectCause (the networking library is not on this machine): why a connection
// failed, as OnFailedToConnectToPhoton and OnConnectionFail report it.
public enum DisconnectCause
{
	/// <summary>The master server could not be reached (PhotonMasterServer.Up is false).</summary>
	ExceptionOnConnect = 1023
}
