/*
 * Scene singleton that frees memory, starts sound and sets up the tutorial overlay when a profile
 * is loaded, and otherwise sends the game back to the Loader scene. In Start it finds, initializes
 * and hides each dialog object under this object's name, then shows the one chosen in Config.
 * Dialogs are afterwards shown, hidden or fetched by casting DialogName to an array index.
 */
using UnityEngine;

public class GameAPI : MonoBehaviour 
{
	public static GameAPI 					Instance;
	
	[HideInInspector] public TutorialGUI 	TutorialGUI;

	public 	string 							LevelName = "World";
	private Dialog[]						_Dialogs;

	private void Awake()
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		if(Profile.Instance == null)
		{
			Debug.LogWarning("Start game from level " + Application.loadedLevelName + " denied!");
			Application.LoadLevel("Loader");
			return;
		}
		
		SoundManager.Init();
		
		Instance				=	this;
		Time.timeScale			=	1;
		Screen.sleepTimeout		=	240000;
		
		TutorialGUI				=	CommonUtils.LoadGameObject<TutorialGUI>("GUI/TutorialGUI");

		TutorialGUI.Init("Camera");
	}
	
	private void Start()
	{
		InitGUI();
	}

	private void OnApplicationQuit()
	{
		PlayerPrefs.Save();
		Profile.Instance.Save();
	}

	private void OnApplicationPause(bool pause)
	{
		PlayerPrefs.Save();
		if(pause && (Profile.Instance != null))
			Profile.Instance.Save();
	}
	
	private void InitGUI()
	{
		_Dialogs		=	new Dialog[13];
		
		for(int i = 0; i < _Dialogs.Length; ++i)
		{
			DialogName name	=	(DialogName)i;
			// Each dialog is looked up by the path "<this object's name>/<DialogName>Dlg"; if it
			// is not found, its slot stays null.
			string path		=	gameObject.name + "/" + name + "Dlg";
			
			if(GameObject.Find(path) == null)
			{
				Debug.LogWarning("DLG " + path + " Not found!");
				continue;
			}

			
			_Dialogs[i]		=	GameObject.Find(path).GetComponent<Dialog>();
			_Dialogs[i].Init();
			
			_Dialogs[i].Hide();
		}
		
		ShowDialog(Config.SelectedDialog);
		// Resetting here means the next scene load opens the main menu unless another dialog is
		// chosen first.
		Config.SelectedDialog = DialogName.MainMenu;
	}
	
	public void ShowDialog(DialogName name)
	{
		_Dialogs[(int)name].Show();
	}
	
	public void HideDialog(DialogName name)
	{
		_Dialogs[(int)name].Hide();
	}
	
	public Dialog GetDialog(DialogName name)
	{
		return _Dialogs[(int)name];
	}
}
