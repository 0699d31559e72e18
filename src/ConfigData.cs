using System;

/// <summary>
/// The remote config of this client version (the "Config_063" key of the remote config).
/// </summary>
[Serializable]
public class ConfigData
{
	public ConfigServerData[] Servers;
	public MatchType Match;
	public bool AllowPVPMCoins;
	/// <summary>
	/// The ID of the dedicated server that must stop, 0 for all of them.
	/// </summary>
	public int RequestStopDedicatedServer = -1;
	public int ServerTargetFrameRate = 30;
	public bool AllowMaxZoom;
	public bool BotsEnabled;
	public bool ChangeHeroNavigationPriority;
	public bool ShowNick;
	public bool ShowPower;
	public bool ShowStats;
	public int ClientSendRate;
	public int ClientSendRateOnSerialize;
	public int ServerSendRate;
	public int ServerSendRateOnSerialize;
	public string UpdateAndroidUrl;
	public ConfigChatData Chat;
}
