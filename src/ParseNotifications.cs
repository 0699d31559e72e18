using UnityEngine;

/// <summary>
/// Push notifications, started once the remote services are up.
/// </summary>
public class ParseNotifications : MonoBehaviour
{
	public void Init()
	{
		Debug.Log("ParseNotifications: PVP notifications " + (Config.PvpNotificationsOn ? "on" : "off"));
	}
}
