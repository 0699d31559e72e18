/*
 * Runs the startup sequence as a state machine: SetState records a step and calls its handler, and
 * each handler moves on by calling SetState, either directly or from a network callback, a prompt
 * or a coroutine. The chain loads localization, data and default textures, then checks
 * connectivity. It signs in to or registers with Belnotia, through Game Center on an authenticated
 * device or else by stored id or a chosen nickname. It then initializes Parse logging, loads atlas
 * textures and opens the Lobby scene. A failure shows a message box whose confirmation restarts
 * from the connectivity check, and Update feeds _Progress to the loading bar until the state is
 * Complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class Loader : MonoBehaviour
{
	/// <summary>
	/// None means Start has not run yet, and Complete is what makes Initialized true; the other
	/// values follow the usual order of the chain.
	/// </summary>
	private enum State
	{
		None					=	0,
		DefaultResources		=	1,
		CheckInternetConnection	=	2,
		GameCenter				=	3,
		SearchNickname			=	4,
		BelnotiaLogin				=	5,
		BelnotiaRegister				=	6,
		BindGameCenter			=	7,
		Parse					=	8,
		ChechUpdates			=	9,
		LoadResources			=	10,
		ClearAndStart			=	11,
		Complete				=	12,
	}

	/// <summary>
	/// Set before each handler runs, so late callbacks can check whether their step is still
	/// current, as OnAuthGameCenter does.
	/// </summary>
	private State						_State;
	
	public LoadingGUI					LoadingGUI;
	public MessageBoxGUI				MessageBoxGUI;
	
	public ParseNotifications			ParseNotification;
	
	public List<Material>				Materials;
	public Material[]					DefaultMaterials;

	/// <summary>
	/// Records which login path was tried, so LoginHandler can choose between the nickname prompt
	/// (None) and direct registration (GameCenter) when the user is unknown.
	/// </summary>
	private NetworkType					_CurrentLogin;
	/// <summary>
	/// Fraction from 0 to 1 shown by the loading bar; it only changes through IncrementProgress,
	/// which clamps it, and through the final assignment in LoadResources.
	/// </summary>
	private float						_Progress;
	private GameCenterPlatform			_GameCenterUser;
	private string						_Nickname;
	
    private bool Initialized { get { return _State == State.Complete; } }

    private void Awake()
    {
		// Keeps the loader alive after the switch to Lobby, so the object that receives
		// OnPaymentComplete still exists.
		DontDestroyOnLoad(this);
		
		// The seed is the millisecond part of the clock, a value from 0 to 999.
		Random.seed			=	System.DateTime.Now.Millisecond;
		
		Application.targetFrameRate	=	60;
	}

    private void Start()
    {
		if(Initialized)
		{
			Debug.LogError("Loader already initialized!");
			return;
		}
		else if(_State != State.None)
		{
			Debug.LogError("Loader initializing already in progress!");
			return;
		}
		
		// Hides any message box before the first step runs.
		MessageBoxGUI.Hide();
		SetState(State.DefaultResources);
    }
	
	private void OnAuthGameCenter(bool result)
	{
		Debug.Log("GameCenter login: " + result);
		Debug.Log("GameCenter user: " + _GameCenterUser.localUser.state);
		
		// Results that arrive after the loader has left the GameCenter step are ignored.
		if(_State != State.GameCenter)
			return;

		// The Game Center user name is taken only on a device; both branches continue to
		// SearchNickname.
		if(result && !Application.isEditor)
		{
			_Nickname	=	_GameCenterUser.localUser.userName;
			Debug.Log("GameCenter _Nickname: " + _Nickname + " id: " + _GameCenterUser.localUser.id + " state: " + _GameCenterUser.localUser.state);
			
			SetState(State.SearchNickname);
		}
		else
		{
			SetState(State.SearchNickname);
		}
	}
	
	/// <summary>
	/// Handlers run synchronously inside this call, so a chain of immediate steps, such as
	/// DefaultResources through to SearchNickname, can finish within the single call from Start.
	/// Parse and LoadResources run as coroutines, while None and Complete have no handler.
	/// </summary>
	private void SetState(State newState)
	{
		_State		=	newState;
		switch(_State)
		{
			case State.DefaultResources:
				LoadDefaultResources();
				break;
			case State.CheckInternetConnection:
				CheckInternetConnection();
				break;
			case State.GameCenter:
				LoginGameCenter();
				break;
			case State.SearchNickname:
				SearchNickname();
				break;
			case State.BelnotiaLogin:
				BelnotiaLogin();
				break;
			case State.BelnotiaRegister:
				BelnotiaRegister();
				break;
			case State.Parse:
				StartCoroutine(ParseInitialize());
				break;
			case State.ChechUpdates:
				CheckUpdates();
				break;
			case State.LoadResources:
				StartCoroutine(LoadResources());
				break;
			case State.ClearAndStart:
				ClearAndStart();
				break;
		}
	}
	
	private void CheckInternetConnection()
	{
		Debug.Log("InternetReachability: " + Application.internetReachability);
		// With no network the retry box appears, and OnTryAgain comes back to this step.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			TryAgain(Localization.Get(StringName.InternetConnectionFailed));
			return;
		}
		
		// Game Center is used on a first launch (no social type and no stored id) or when Game
		// Center was the saved login; a stored id with no social type goes straight to login.
		if((Config.LoginSocialNetworkType == NetworkType.None && Config.BelnotiaUserID == 0) ||
			Config.LoginSocialNetworkType == NetworkType.GameCenter)
			SetState(State.GameCenter);
		else
			SetState(State.BelnotiaLogin);
	}
	
	/// <summary>
	/// Spreads the work over frames: four 0.05 steps plus one after InitMAT give 0.25, and the
	/// remaining 0.75 is split evenly across Materials. For example, 10 materials add 0.075 each.
	/// </summary>
	private IEnumerator LoadResources()
	{
		yield return null;

		IncrementProgress(0.05f);
		
		yield return null;

		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
		FlurryLogger.Enabled		=	!Application.isEditor;
		FlurryLoggerPlugin.Enabled	=	!Application.isEditor;
		
		IncrementProgress(0.05f);
		
		yield return null;
		
		IncrementProgress(0.05f);
		
		yield return null;
		
		IncrementProgress(0.05f);
		
		yield return null;
		
		InitMAT();
		
		IncrementProgress(0.05f);
		
		// Config.HD selects the atlas folder; each texture must have the same name as its
		// material.
		string path		=	Config.HD ? "Atlases/" : "Atlases_/";
		
		float step		=	(1 - _Progress) / Materials.Count;
		
		for(int i = 0; i < Materials.Count; ++i)
		{
			Texture2D texture = Resources.Load<Texture2D>(path + Materials[i].name);
			Materials[i].mainTexture	=	texture;
			
			IncrementProgress(step);
			yield return null;
		}
		
		// Setting exactly 1 absorbs any rounding left over from the float steps.
		_Progress	=	1;
		
		SetState(State.ClearAndStart);
	}
	
	/// <summary>
	/// Starts MAT session measurement and tags it with the device's unique identifier.
	/// </summary>
	private void InitMAT()
	{
		MATBinding.Init("YOUR_MAT_ADVERTISER_ID", "YOUR_MAT_CONVERSION_KEY");
		MATBinding.SetPackageName("com.example.teamforce");
		MATBinding.MeasureSession();
		
		MATBinding.SetUserId(SystemInfo.deviceUniqueIdentifier);
    }

    private void ClearAndStart()
	{
		// The handler is subscribed before Init, and the state becomes Complete right after the
		// Lobby load is requested, which stops Update from driving the bar.
		Billing.BillingManager.Instance.OnPaymentComplete 		+=	OnPaymentComplete;
		Billing.BillingManager.Instance.Init(false);

		Application.LoadLevel("Lobby");
		SetState(State.Complete);
	}
	
	/// <summary>
	/// Credits the coins from the InAppConfig that matches the product id, saves the profile at
	/// once, then reports the purchase to Statistics and MAT.
	/// </summary>
	private void OnPaymentComplete(string productId)
	{
		Debug.Log("OnPaymentComplete id: " + productId);
		
		InAppConfig config	=	DataBase.InAppConfigs.GetByProductID(productId);
		
		Profile.Instance.MCoins	+=	config.TotalMCoins;
		Profile.Instance.Save();
		
		Statistics.BuyMCoins(productId);

		MATBinding.MeasureActionWithRefId("Purchase", productId);
	}
	
	private void CheckUpdates()
	{
		SetState(State.LoadResources);
	}
	
	/// <summary>
	/// Polls once per frame until ParseLogger leaves the Initalizing state; notifications are set
	/// up only on Success, but the chain goes on either way.
	/// </summary>
	private IEnumerator ParseInitialize()
	{
		ParseLogger.Enabled	=	true;
		ParseLogger.Init();
		
		while(ParseLogger.State == ParseLoggerState.Initalizing)
		{
			yield return null;
		}
		
		if(ParseLogger.State == ParseLoggerState.Success)
		{
			ParseNotification.Init();
		}
		
		SetState(State.ChechUpdates);
	}
	
	private void BelnotiaRegister()
	{
		// A fresh local profile named with _Nickname is created before the server call, whatever
		// the server later answers.
		ProfileData data		=	Profile.CreateProfileData();
		data.Name				=	_Nickname;
		
		Profile.Init(data);
		
		// Registers with the Game Center id only when that user is authenticated on a device;
		// otherwise it uses simple registration.
		if(_GameCenterUser != null && _GameCenterUser.localUser.authenticated && !Application.isEditor)
		{
			BelnotiaCommunication.RegistrationEvent	+=	RegisterHandler;
			BelnotiaCommunication.RegisterSocial(NetworkType.GameCenter, _GameCenterUser.localUser.id, string.Empty);
		}
		else
		{
			BelnotiaCommunication.RegistrationEvent	+=	RegisterHandler;
			BelnotiaCommunication.RegisterSimple();
		}
	}
	
	private void RegisterHandler(BelnotiaErrorType status)
	{
		// The handler unsubscribes on its first result, so each registration attempt is answered
		// once.
		BelnotiaCommunication.RegistrationEvent	-=	RegisterHandler;
		
		switch(status)
		{
			case BelnotiaErrorType.Success:
				SetState(State.Parse);
				break;
			case BelnotiaErrorType.UserAlreadyRegistered:
				SetState(State.BelnotiaLogin);
				break;
			case BelnotiaErrorType.ProfileCorrupted:
				// A corrupted profile is replaced with a fresh local one, and loading continues.
				Profile.Init(Profile.CreateProfileData());
				SetState(State.Parse);
				break;
			default:
				TryAgain(Localization.Get(StringName.InternetConnectionFailed));
				break;
		}
	}
	
	private void BelnotiaLogin()
	{
		// A stored id with no social type logs in directly; otherwise an authenticated Game Center
		// user is required, and without one the retry box is shown.
		if(Config.LoginSocialNetworkType == NetworkType.None && Config.BelnotiaUserID != 0)
		{
			_CurrentLogin		=	NetworkType.None;
			
			BelnotiaCommunication.LoginEvent	+=	LoginHandler;
			BelnotiaCommunication.LoginSimple();
		}
		else if(_GameCenterUser != null && _GameCenterUser.localUser.authenticated && !Application.isEditor)
		{
			_CurrentLogin		=	NetworkType.GameCenter;

			BelnotiaCommunication.LoginEvent	+=	LoginHandler;
			BelnotiaCommunication.LoginSocial(NetworkType.GameCenter, _GameCenterUser.localUser.id, string.Empty);
		}
		else
		{
			TryAgain(Localization.Get(StringName.InternetConnectionFailed));
		}
	}
	
	private void LoginHandler(BelnotiaErrorType status)
	{
		Debug.Log("LoginHandler " + status + " NetworkType " + _CurrentLogin);	
		BelnotiaCommunication.LoginEvent	-=	LoginHandler;
		
		switch(status)
		{
			case BelnotiaErrorType.Success:
				SetState(State.Parse);
				break;
			case BelnotiaErrorType.UserNotExist:
			case BelnotiaErrorType.UserNotRegistered:
				// Clearing the stored id makes the next pass treat the user as new. A simple login
				// then goes to the nickname step, and a Game Center login registers at once.
				Config.BelnotiaUserID=	0;
				
				if(_CurrentLogin == NetworkType.None)
				{
					SetState(State.SearchNickname);
				}
				else if(_CurrentLogin == NetworkType.GameCenter)
				{
					SetState(State.BelnotiaRegister);
				}
				break;
			case BelnotiaErrorType.ProfileCorrupted:
				Profile.Init(Profile.CreateProfileData());
				SetState(State.Parse);
				break;
			default:
				TryAgain(Localization.Get(StringName.InternetConnectionFailed));
				break;
		}
	}
	
	private void SearchNickname()
	{
		// Checks run in order: an authenticated Game Center user logs in, then a stored id logs
		// in, then a known nickname registers, and only then the nickname prompt appears.
		if(_GameCenterUser != null && _GameCenterUser.localUser.authenticated && !Application.isEditor)
		{
			SetState(State.BelnotiaLogin);
			return;
		}

		if(Config.BelnotiaUserID != 0)
		{
			SetState(State.BelnotiaLogin);
		}
		else
		{
			if(string.IsNullOrEmpty(_Nickname))
			{
				// The prompt's callback stores the typed name and continues to registration.
				MessageBoxGUI.Show(Localization.Get(StringName.ChooseNickname), Localization.Get(StringName.NameLength), OnNicknameChoosen);
			}
			else
			{
				SetState(State.BelnotiaRegister);
			}
		}
	}
	
	private void OnNicknameChoosen(string nickname)
	{
		_Nickname	=	nickname;
		
		SetState(State.BelnotiaRegister);
	}
	
	private void LoginGameCenter()
	{
		// Moves straight on to SearchNickname.
		SetState(State.SearchNickname);
	}
	
	private void LoadDefaultResources()
	{
		// Localization must be ready before the random tip is read, and DataBase before later
		// steps use it.
		Localization.Init();
		DataBase.Init();
		
		LoadingGUI.LoadingText.Text	=	Localization.GetRandomTip();
		
		string path					=	Config.HD ? "Atlases/" : "Atlases_/";
		
		for(int i = 0; i < DefaultMaterials.Length; ++i)
		{
			DefaultMaterials[i].mainTexture	=	Resources.Load<Texture2D>(path + DefaultMaterials[i].name);
		}
		
		Config.ApplyHD();
		SetState(State.CheckInternetConnection);
	}
	
	private void TryAgain(string message)
	{
		// Confirming the box reruns the chain from the connectivity check, including login or
		// registration.
		MessageBoxGUI.Show(Localization.Get(StringName.Error), message, OnTryAgain);
	}
	
	private void OnTryAgain()
	{
		SetState(State.CheckInternetConnection);
	}
	
	private void Update()
	{
		// In the editor, the back-quote key toggles cheats, even after loading has finished.
		if(Application.isEditor && Input.GetKeyDown(KeyCode.BackQuote))
		{
			Config.CheatsOn = !Config.CheatsOn;
		}
		
		if(Initialized)
			return;
		
		if(ParseLogger.State == ParseLoggerState.Initalizing)
		{
			// Pulses the bar's scale between 0.95 and 1.05 about once every 1.05 s; real time
			// keeps the pulse going whatever Time.timeScale is.
			float k	=	1.0f + 0.05f * Mathf.Sin(6 * Time.realtimeSinceStartup);
			LoadingGUI.Progress.transform.localScale	=	new Vector3(k, k, 1);
		}
		
		LoadingGUI.Progress.Value	=	_Progress;
	}
	
	private void IncrementProgress(float value)
	{
		_Progress	=	Mathf.Clamp(_Progress + value, 0, 1);
	}
}
