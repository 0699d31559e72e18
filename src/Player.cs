/// <summary>
/// Holds a networked player's Photon handle and gold amount.
/// </summary>
public class Player 
{
	public PhotonPlayer NetPlayer;
	public int Gold;
}
