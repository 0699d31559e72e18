/*
 * Runs a headless server instance as a small state machine driven by Update. It fetches the config
 * through Parse, connects to Photon, and creates a room named after its own ID. Init reads the ID
 * from the command line and sends Unity log output to a per-instance text file. Each step sets
 * _Wait, and the machine moves on only when ChangeState clears it, either from Update for the
 * config task or from the Photon callbacks below. Failures arm _Timer, so the next attempt starts
 * after ReconnectTimer seconds.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Parse;
using System.Threading.Tasks;
using ExitGames.Client.Photon;


public class ConsoleServerLobby:UnityEngine.MonoBehaviour
{
	private enum State
	{
		None,
		LoadConfig,
		Connect,
		CreateRoom
	}
	
	/// <summary>
	/// Built from the ID in Init and used as the log file name, the Photon player name and the room
	/// name, for example "ConsoleServer1".
	/// </summary>
	public static string Name = String.Empty;

	/// <summary>
	/// Stays -1 until ParseCommandLine finds a valid ID; Init uses -1 to tell a first call from a
	/// later one.
	/// </summary>
	private static int _ID = -1; 
	public static int ID
	{ 
		get
		{
			return _ID;
		} 
	}

	/// <summary>
	/// Delay in seconds before a retry; Update counts _Timer down to zero before doing anything
	/// else.
	/// </summary>
	static float ReconnectTimer = 60.0f;
	private State _State;
	private float _Timer;
	private bool _Wait;
	private Task<ParseConfig> _ConfigTask;

	/// <summary>
	/// Static, so every instance shares it; CreateLogFile must run before the log callback is
	/// registered, since LogCallbackHandler writes to it.
	/// </summary>
	static StreamWriter _FileLog=null;
	
	public static void Init()
	{
		// A later call keeps the ID and the callback and only reopens the log, which StreamWriter
		// truncates.
		if (_ID != -1)
		{
			CreateLogFile();
			return;
		}

		ParseCommandLine();
		
		Name = "ConsoleServer" + _ID;
		
		CreateLogFile();
		
		UnityEngine.Application.RegisterLogCallback(new UnityEngine.Application.LogCallback(LogCallbackHandler));
	}
	
	static void CreateLogFile()
	{
		if(_FileLog != null)
		{
			_FileLog.Close();
			_FileLog = null;
		}
		// Opens in the working directory and overwrites any existing file of that name.
		_FileLog = new StreamWriter(Name+".txt");
	}
	
	static void LogCallbackHandler(string logString, string stackTrace, UnityEngine.LogType logType ) 
	{
		_FileLog.WriteLine(logType.ToString());
		DateTime now = System.DateTime.Now;
		_FileLog.WriteLine(now.ToShortDateString()+"  " + now.ToShortTimeString());
		_FileLog.WriteLine(logString);
		_FileLog.WriteLine(stackTrace);
		// Flushed after each entry so the file stays current if the process stops abruptly.
		_FileLog.Flush();	
	}
	
	private static void ParseCommandLine()
	{
		string[] args;
		if(UnityEngine.Application.isEditor)
		{
			// The editor gets fixed arguments, so it always runs as ID 1.
			args = new string[]{"exe.exe", "-nographics", "-batchmode", "-ID:1"};
		}
		else
		{
			args = System.Environment.GetCommandLineArgs();
		}
		char c = ':';

		int ID = -1;

		// For all arguments in the command line
		for(int i = 0; i < args.Length; ++i)
		{
			// Only the first argument containing "ID" is used: "-ID:7" splits into "-ID" and "7",
			// giving 7. Without a colon, idName[1] throws, the error is logged and ID stays -1.
			if(args[i].Contains("ID"))
			{
				string[] idName = args[i].Split( c );

				try
				{
					ID = Convert.ToInt32(idName[1]);
				}
				catch(Exception e)
				{
					UnityEngine.Debug.LogError(e.ToString());
				}

				break;
			}
		}

		if(ID == -1)
		{
			// Quit is ignored in the editor and takes effect only after this frame, so Init still
			// goes on to name the instance and open the log.
			UnityEngine.Application.Quit	();
			return;
		}
		
		_ID = ID;
	}

	void Awake()
    {
		Init();
		
        // Seeds from the current millisecond, a value from 0 to 999.
        UnityEngine.Random.seed = DateTime.Now.Millisecond;
		// Photon sends its callbacks, such as OnJoinedLobby, only to the objects in this set, so
		// every handler below depends on it; OnDestroy clears it.
		PhotonNetwork.SendMonoMessageTargets = new HashSet<UnityEngine.GameObject>();
        PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
    }

	void RegisterLogHandler(string logString, string stackTrace, UnityEngine.LogType type)
    {
    }

    private void Start()
    {
		ChangeState(State.LoadConfig);
    }

    void Update()
    {
		if (_Timer > 0.0f)
		{
			_Timer -= UnityEngine.Time.deltaTime;			
			return;
		}		

		// Set while an async step is pending; cleared only by ChangeState. A pending config fetch is
		// finished here, on the main thread, once its task has ended.
		if (_Wait)
		{
			if (_ConfigTask != null && _ConfigTask.IsCompleted)
			{
				Task<ParseConfig> task = _ConfigTask;
				_ConfigTask = null;
				LoadParseConfigOperationEnd(task);
			}
			return;
		}

		// Each step sets _Wait, so it starts once per state change rather than on every frame.
		switch(_State)
		{
			case State.None:
			break;

			case State.LoadConfig:
			LoadParseConfig();
			break;

			case State.Connect:
			Connect();
			break;
			
			case State.CreateRoom:
			CreateRoom();
			break;
		}
    }

	void OnDestroy()
	{
		PhotonNetwork.SendMonoMessageTargets = null;
	}

	void ChangeState(State state)
	{
		UnityEngine.Debug.Log("ChangeState "+_State+"->"+state);
		_State = state;
		// Clearing _Wait lets the next Update run the new state's step, after any _Timer delay.
		_Wait = false;
	}

	void LoadParseConfig()
	{
		_Wait = true;

		// The task may end on another thread than Unity's, so Update takes its result.
		_ConfigTask = ParseConfig.GetAsync();
	}

	void LoadParseConfigOperationEnd(Task<ParseConfig> task)
	{
		if (task.IsFaulted)
		{
			UnityEngine.Debug.LogError("Could not load ParseConfig!");
			// Fetches again after ReconnectTimer seconds.
			_Timer = ReconnectTimer;
			ChangeState(State.LoadConfig);
		}
		else
		{
			UnityEngine.Debug.Log("ParseConfig loaded successfully");

			// Config must be set up before the version check and before Connect reads Config.Data.
			Config.Setup(task.Result);

			if(!Config.IsVersionSupported())
			{
				UnityEngine.Application.Quit	();
				return;
			}
			UnityEngine.Application.targetFrameRate = Config.Data.ServerTargetFrameRate;

			ChangeState(State.Connect);
		}
	}

	void Connect()
	{
		_Wait = true;

		// A value of 0 stops every instance, while a value equal to this ID stops only this one;
		// _Wait stays set, so nothing else runs meanwhile.
		if(Config.Data.RequestStopDedicatedServer == 0 ||
		   Config.Data.RequestStopDedicatedServer == ID )
		{
			UnityEngine.Debug.Log("Request stop!");
			UnityEngine.Application.Quit	();
			return;
		}
		
		PhotonNetwork.player.name = Name;
		PhotonNetwork.offlineMode = false;

		// With autoJoinLobby set, reaching the master server leads to OnJoinedLobby, which moves
		// on to CreateRoom.
		PhotonNetwork.autoJoinLobby = true;
		PhotonNetwork.MaxResendsBeforeDisconnect = 10;
		PhotonNetwork.ConnectToMaster(Config.LocalHost, Config.LocalHostPort, Config.AppID, Config.ClientVersion);
	}

	void Reconnect()
	{
		// Goes back to loading the config, so each retry picks up a fresh stop request and version
		// check.
		_Timer = ReconnectTimer;
		ChangeState(State.LoadConfig);
	}

	void CreateRoom()
	{
		_Wait = true;
		
		// Players starts empty, and only MatchType is exposed to the lobby room list below.
		Hashtable roomCustomProps = new Hashtable();
		roomCustomProps.Add(RoomProperties.MatchType, Config.Data.Match);
		roomCustomProps.Add(RoomProperties.Players, String.Empty);
		roomCustomProps.Add(RoomProperties.Host, PhotonNetwork.player.name);
		
		// The extra slot is taken by this server, which joins the room it creates.
		RoomOptions roomOptions = new RoomOptions() 
		{
			isVisible = true, 
			isOpen = true, 
			maxPlayers = Config.MaxPlayers+1 ,
			customRoomProperties = roomCustomProps,
			customRoomPropertiesForLobby = new string[] { RoomProperties.MatchType }
		};
		
		// After creation _Wait stays set, and the server idles in the room until a Photon callback
		// changes state.
		PhotonNetwork.CreateRoom(Name, roomOptions, TypedLobby.Default);		
	}

#region PhotonEvents
	void OnConnectedToPhoton()
	{
		UnityEngine.Debug.Log("OnConnectedToPhoton");		
	}

	void OnLeftRoom()
	{
		if(UnityEngine.Application.isEditor)
		{
			return;
		}

		UnityEngine.Debug.LogError("OnLeftRoom");
		
		_Timer = ReconnectTimer;
		ChangeState(State.CreateRoom);
	}
	
	void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		UnityEngine.Debug.LogError("OnMasterClientSwitched");	
		// The instance quits once the master client role moves to another player.
		UnityEngine.Application.Quit	();
	}
	
	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		UnityEngine.Debug.Log("OnPhotonCreateRoomFailed code:" + codeAndMsg[0]+", "+codeAndMsg[1]);
		
		_Timer = ReconnectTimer;
		ChangeState(State.CreateRoom);
	}
	
	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		UnityEngine.Debug.LogWarning("OnPhotonJoinRoomFailed code:" + codeAndMsg[0]+", "+codeAndMsg[1]);
		
		_Timer = ReconnectTimer;
		ChangeState(State.CreateRoom);
	}

	void OnCreatedRoom()
	{
		UnityEngine.Debug.Log("OnCreatedRoom");		
	}

	void OnJoinedLobby()
	{
		UnityEngine.Debug.Log("OnJoinedLobby");
		
		// Clears the _Wait set by Connect, so the next Update creates the room.
		ChangeState(State.CreateRoom);
	}

	void OnLeftLobby()
	{
		UnityEngine.Debug.Log("OnLeftLobby");
	}

	void OnDisconnectedFromPhoton()
	{	
		UnityEngine.Debug.Log("ConsoleServerLobby::OnDisconnectedFromPhoton");
		Reconnect();		
	}

	void OnConnectionFail(DisconnectCause cause)
	{
		UnityEngine.Debug.Log("OnConnectionFail "+cause);
		Reconnect();
	}
	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		UnityEngine.Debug.Log("OnFailedToConnectToPhoton "+cause);
		Reconnect();
	}

	void OnJoinedRoom()
	{
		UnityEngine.Debug.Log("OnJoinedRoom");
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		UnityEngine.Debug.Log("OnPhotonPlayerConnected "+newPlayer.name);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		UnityEngine.Debug.Log("OnPhotonPlayerDisconnected "+otherPlayer.name);
	}

	void OnConnectedToMaster()
	{
		UnityEngine.Debug.Log("OnConnectedToMaster");
	}

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) 
    {	
		UnityEngine.Debug.LogWarning("OnPhotonInstantiate");
	}
	
	void OnPhotonInstantiate(PhotonMessageInfo info) 
    {	
		UnityEngine.Debug.LogWarning("OnPhotonInstantiate");
	}

	void OnPhotonMaxCccuReached()
    {
		UnityEngine.Debug.LogError("OnPhotonMaxCccuReached");		
		UnityEngine.Application.Quit	();
	}

  	void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
       
	}
	


	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{

	}
  
    void OnUpdatedFriendList()
    {
        
    }    

    void OnCustomAuthenticationFailed(string debugMessage)
    {
        
    }


	void OnWebRpcResponse(OperationResponse response)
        {
                UnityEngine.Debug.Log("OnWebRpcResponse");
        }
#endregion
}
