/*
 * Holds settings for the whole app in three forms: fixed static values, player preferences kept in
 * PlayerPrefs, and server configuration loaded by Setup from a Parse config. Most preference
 * setters write the value and then invoke a matching change callback, so listeners hear about
 * every assignment. Setup stores the supported version list, checks this client against it, and
 * only then deserializes the config and news XML for this version. Server, CanUseMCoins in PVP and
 * GetMatchName() all read Data, so they need a successful Setup first.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public static class Config
{
	/// <summary>
	/// This value is checked against the server list and also builds the config key in Setup.
	/// </summary>
	private static string _ClientVersion = "0.6.3";
	
	/// <summary>
	/// Only Setup assigns this, and IsVersionSupported reads it, so Setup must run before any
	/// version check.
	/// </summary>
	private static string _SupportedVersions;
	
	public static ConfigData Data;
	public static News News;

	public static string LocalHost = "localhost";
	public static int LocalHostPort = 5055;
	public static string AppID = "TeamForce";
	public static int MaxPlayers = 6;
	/// <summary>
	/// Profile.ValidateProfile walks this list and adds or rebuilds each hero in it.
	/// </summary>
	public static HeroType[] AvailableHeroes = new HeroType[] { HeroType.Lara, HeroType.VDV, HeroType.Dasha, HeroType.Sniper };

	public static bool PVP = false;
	public static bool CheatsOn = false;

	public static bool CorrectBattleFinished = true;
	/// <summary>
	/// The list is indexed by the integer value of MatchType, so the enum order must follow it: 0
	/// All Pick, 1 Mirror Pick, 2 Blind Pick.
	/// </summary>
	private static string[] MatchNames = { "All Pick", "Mirror Pick", "Blind Pick" };

    public static float MaxLoadingTime = 30.0f;
    public static float WaitingTime = 3.0f;

    public static DialogName SelectedDialog = DialogName.MainMenu;

    /// <summary>
    /// Checks the server version to validate current client.
    /// </summary>
    public static bool IsVersionSupported()
    {
        // The version must stand whole in the server's list, so "0.6.3" does not match inside
        // "10.6.31".
        bool success = Regex.IsMatch(_SupportedVersions, "(?<![0-9.])" + Regex.Escape(_ClientVersion) + "(?![0-9.])");
        // A mismatch logs both strings and returns false, which makes Setup stop before loading
        // any config.
        if (!success)
        {
            Debug.LogError("Wrong application version: " + _ClientVersion + " must be " + _SupportedVersions);
        }

        return success;
    }

	public static string ClientVersion {get {return _ClientVersion;} }
	
	/// <summary>
	/// Gets the server configuration.
	/// </summary>
	public static ConfigServerData Server {get { return Data.Servers[ServerIndex]; }}
	/// <summary>
	/// This reads -1 when no index has been stored, so Server cannot index Data.Servers until an
	/// index has been saved.
	/// </summary>
	public static int ServerIndex {get { return PlayerPrefs.GetInt("ServerIndex",-1); } set {PlayerPrefs.SetInt("ServerIndex", value);} }
	/// <summary>
	/// Besides storing the count, the setter passes the new count as text to
	/// MATBinding.MeasureActionWithRefId.
	/// </summary>
	public static int WinCount{ get {return PlayerPrefs.GetInt("WinCount", 0); } set {PlayerPrefs.SetInt("WinCount", value); MATBinding.MeasureActionWithRefId("WinCount", value.ToString());} }
	public static int LooseCount{ get {return PlayerPrefs.GetInt("LooseCount", 0);} set { PlayerPrefs.SetInt("LooseCount", value);} }
	
	/// <summary>
	/// Gets or sets the name of the room.
	/// </summary>
	public static string RoomName {get { return PlayerPrefs.GetString("RoomName", "Server"); } set {if (!string.IsNullOrEmpty(value)){PlayerPrefs.SetString("RoomName", value);}}}

    /// <summary>
    /// 0 - shaking
    /// 1 - stabilization
    /// </summary>
    public static int CameraMode
    {
        get {return PlayerPrefs.GetInt("CameraMode", 0);}
        // The callback fires on every assignment, even when the stored value does not change.
        set {PlayerPrefs.SetInt("CameraMode", value); if (CameraModeChanged != null)CameraModeChanged(value);}
    }
    public static System.Action<int> CameraModeChanged;

	public static bool SoundsOn {
		// The value is stored as 1 or 0 and read with == 1, so any other stored integer reads as
		// off. When nothing is stored, it reads as on.
		get {return PlayerPrefs.GetInt("SoundsOn", 1) == 1;}
		set {
			PlayerPrefs.SetInt("SoundsOn", value ? 1 : 0);
			if (SoundOnChanged != null) 
				SoundOnChanged (value);
		}
	}
	public static System.Action<bool> SoundOnChanged;

	public static bool PvpNotificationsOn {
		get {return PlayerPrefs.GetInt("PvpNotifications", 1) == 1;}
		set {
			PlayerPrefs.SetInt("PvpNotifications", value ? 1 : 0);
			if (PvpNotificationsEvent != null) 
				PvpNotificationsEvent (value);
		}
	}
	public static System.Action<bool> PvpNotificationsEvent;

	public static bool CanUseMCoins
	{
		get
		{
			// Outside PVP, coins can be used. In PVP the loaded server config decides, so Data
			// must be set.
			if (!PVP)
				return true;
			return Data.AllowPVPMCoins;
		}
	}

	public static bool MusicOn 
	{
		get { return PlayerPrefs.GetInt("MusicOn", 1) == 1;}
		set { 
			PlayerPrefs.SetInt("MusicOn", value ? 1 : 0);
			if(MusicOnChanged != null)
				MusicOnChanged(value);
		}
	}
	
	public static System.Action<bool> MusicOnChanged;
	/// <summary>
	/// PlayerPrefs.Save is called at once so the ID is written to disk at once, not at the next
	/// save.
	/// </summary>
	public static int BelnotiaUserID{ get { return  PlayerPrefs.GetInt ("BelnotiaUserID", 0);} set {PlayerPrefs.SetInt("BelnotiaUserID",  value); PlayerPrefs.Save();}}
	/// <summary>
	/// Unlike the other flags, this one treats any nonzero stored value as true.
	/// </summary>
	public static bool AskOnAutoSale{ get { return  PlayerPrefs.GetInt ("AskOnAutoSale", 1) != 0;} set {PlayerPrefs.SetInt("AskOnAutoSale",  value? 1 : 0);}}
	/// <summary>
	/// The network type is stored as its integer value, defaults to NetworkType.Bnet, and is saved
	/// at once like the user ID.
	/// </summary>
	public static NetworkType LoginSocialNetworkType { get { return  (NetworkType)PlayerPrefs.GetInt ("LoginSocialNetworkType", (int)(NetworkType.Bnet));} set {PlayerPrefs.SetInt("LoginSocialNetworkType",  (int)value); PlayerPrefs.Save ();}}
	public static int ShowShopButton { get { return  PlayerPrefs.GetInt ("ShowShopButton", 0);} set {PlayerPrefs.SetInt("ShowShopButton",  value);}}
	public static string CustomRoomName { get { return  PlayerPrefs.GetString ("CustomRoomName", string.Empty);} set {PlayerPrefs.SetString("CustomRoomName",  value);}}

	/// <summary>
	/// Gets the first slot.
	/// </summary>
	public static int GetFirstSlot(TeamType team)
	{
		// Blue starts at slot 0 and Red at slot 3. Any other team gets -1.
		switch(team)
		{
			case TeamType.Blue:
				return 0;
			case TeamType.Red:
				return 3;
			default:
				return -1;
		}
	}

	public static string GetMatchName()
	{
		// This uses the match type from the loaded Data. A value past the three names throws
		// IndexOutOfRangeException.
		return MatchNames[(int)Data.Match];
	}

	public static string GetMatchName(MatchType matchType)
	{
		return MatchNames[(int)matchType];
	}

	public static bool HD
	{
		get
		{
			// The editor and the macOS player count as HD. Elsewhere the screen must be at least
			// 1920 pixels wide: 1920 is HD and 1280 is not.
			if (Application.isEditor || Application.platform == RuntimePlatform.OSXPlayer)
			{
				return true;
			}
			return Screen.width >= 1920;
		}
	}

	public static void ApplyHD()
	{
		bool hd = Config.HD;

		// NormalResolution is the inverse of HD, so HD screens turn it off.
		SpriteRoot.NormalResolution = !hd;
	}

	public static void Setup(Parse.ParseConfig config)
	{
		// The Parse config must carry SupportedVersions, a config XML keyed by version, and a News
		// XML.
		_SupportedVersions = config.Get<string>("SupportedVersions");
		Debug.Log("Config SupportedVersions: " + _SupportedVersions);
		
		// Simple check server 
		if (!IsVersionSupported ())
		{
			// An unsupported client returns here and leaves Data and News as they were.
			return;
		}

		// Dots are removed from the version, so 0.6.3 reads the key Config_063.
		string configKey = "Config_" + _ClientVersion.Replace(".", string.Empty);
		string data = config.Get<string>(configKey);
		Data = XML.DeserializeFromString<ConfigData>(data);

		data = config.Get<string>("News");
		News = XML.DeserializeFromString<News>(data);
	}
}
