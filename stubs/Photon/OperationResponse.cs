// Stand-in for the Photon client library's OperationResponse (ExitGames.Client.Photon; the library is not on
// this machine): the server's answer to an operation, as OnWebRpcResponse takes it. The in-process master
// server sends none.
namespace ExitGames.Client.Photon
{
	public class OperationResponse
	{
	}
}
