/*
 * An options dialog that flips settings stored on Config and redraws the toggle buttons through
 * UpdateButtons after each change. Init localizes the labels and attaches click handlers, which
 * OnDestroy detaches. Each Show rebuilds one radio button per configured server and checks the one
 * at Config.ServerIndex. OnClose writes the checked index back before hiding. Other buttons open a
 * support email, switch to the authors dialog, clear the tutorial or toggle cheats.
 */
using UnityEngine;
using System;

public class OptionsDlg : Dialog
{
	public SpriteText		Title;

	public UIButton			ContinueBtn;

	public UIButton			MusicBtn;
	public UIButton			SoundBtn;
	public UIButton			CamBtn;
	public UIButton			AutorsBtn;
	public UIButton			SupportBtn;
	public UIButton			PvpNotificationBtn;
	public UIButton			ResetBtn;
	public UIButton			ZoomBtn;
	public UIButton         ClearTutorBtn;
    public UIButton         CheatsButton;

	public SpriteText		Version;

	public  UIRadioBtn			RadioBtn;
    public GameObject			RadioButtonsPanel;
    public SpriteText           SelectRegion;
	public int					RadBtnDistance = 40;
	RadioBtnGroup				RadioButtonsList = new RadioBtnGroup(1);

	#region Public

	static readonly Color BlueColor = new Color(0.1f,0.14f,0.18f);

	public override void Init()
	{
		base.Init();
        ZoomBtn.playAnimOnStart = false;
		Title.Text		= Localization.Get(StringName.Options);

		Title.Text		= Localization.Get(StringName.Options);
		ContinueBtn.Text= Localization.Get(StringName.Ok);
		AutorsBtn.Text	= Localization.Get(StringName.Authors);
		SupportBtn.Text = Localization.Get(StringName.Support);
		ResetBtn.Text	= Localization.Get(StringName.ResetSkillsButton);
        SelectRegion.Text = Localization.Get(StringName.SelectRegion);

		Version.Text	= Config.ClientVersion;

		MusicBtn.OnClick		+= OnMusic;
		SoundBtn.OnClick		+= OnSound;
		CamBtn.OnClick			+= OnCamera;
		AutorsBtn.OnClick		+= OnAuthors;
		SupportBtn.OnClick		+= OnSupport;
		PvpNotificationBtn.OnClick+= OnPvpNotification;

		ZoomBtn.OnClick			+= OnZoom;

		ClearTutorBtn.OnClick   += OnClearTutorial;
        CheatsButton.OnClick    += OnCheatsClick;

		UpdateButtons();
	}

	public override void Show()
	{
		base.Show();

		// Radio buttons from the previous Show are destroyed and the list is emptied, so repeated
		// shows do not pile up buttons.
		for(int i=0; i<RadioButtonsList.buttons.Count; i++)
		GameObject.Destroy(((UIRadioBtn)RadioButtonsList.buttons[i]).gameObject);
		RadioButtonsList.buttons.Clear();

		// create buttons
		for(int i=0; i<Config.Data.Servers.Length; i++)
		{
			// One button per server, stacked downward by RadBtnDistance. With 40, the third button
			// (i = 2) sits at y = -80. Its label is taken from the server's Name array using the
			// current language's enum value as the index.
			UIRadioBtn curBtn = Instantiate(RadioBtn) as UIRadioBtn;
			curBtn.gameObject.transform.parent = RadioButtonsPanel.transform;
			curBtn.gameObject.transform.localPosition = new Vector3(0, -RadBtnDistance * i, -2);
			curBtn.Text = Config.Data.Servers[i].Name[(int)Localization.Instance.Language];

			RadioButtonsList.buttons.Add(curBtn);
		}

		// A stored index outside the rebuilt button range falls back to the first server.
		if(Config.ServerIndex < 0 || Config.ServerIndex >= RadioButtonsList.buttons.Count)
			Config.ServerIndex = 0;

		((UIRadioBtn)RadioButtonsList.buttons[Config.ServerIndex]).Value = true;
	}

    private void OnCheatsClick(int id)
    {
        Config.CheatsOn = !Config.CheatsOn;
        // The label shows the new flag as "True" or "False" after the prefix.
        CheatsButton.Text = "Cheats on = " + Config.CheatsOn;
    }

	void OnMusic(int id)
	{
		SoundManager.Play(SoundName.Click);
		Config.MusicOn = !Config.MusicOn;
		UpdateButtons();
	}

	void OnZoom(int id)
	{
		SoundManager.Play(SoundName.Click);
		UpdateButtons();
	}

	void OnSound(int id)
	{
		SoundManager.Play(SoundName.Click);
		Config.SoundsOn = !Config.SoundsOn;
		UpdateButtons();
	}

	void OnCamera(int id)
	{
		SoundManager.Play(SoundName.Click);
		// Toggles between 0 and 1, so any value other than 1 becomes 1.
		if(Config.CameraMode == 1)
		{
			Config.CameraMode = 0;
		}
		else
		{
			Config.CameraMode = 1;
		}
		UpdateButtons();
	}

	void OnSupport(int id)
	{
		SoundManager.Play(SoundName.Click);
		// The body starts with the localized request to describe the issue. Blank lines follow,
		// then the player name, user id, device model, OS, client version and language.
		string message = Localization.Get(StringName.DescribeIssue) 
        + "\n\n\n" + Localization.Get(StringName.Username) + " " + Profile.Instance.Name + " [" + Config.BelnotiaUserID + "] "
        + "\n" + Localization.Get(StringName.Device) + " " + SystemInfo.deviceModel.ToString()
        + "\n" + SystemInfo.operatingSystem.ToString()
        + "\n" + Localization.Get(StringName.GameVersion) + " " +  Config.ClientVersion
        + "\n" + Localization.Get(StringName.Language) + " " +  Localization.Instance.Language.ToString();
		// Opens the Android email composer with that body and a subject built from the language,
		// OS, device model and client version.
		EtceteraAndroid.showEmailComposer("support@studio.example","Team Force [" + Localization.Instance.Language.ToString()  + "] " + SystemInfo.operatingSystem.ToString() + ", " + SystemInfo.deviceModel.ToString() + ", " + Config.ClientVersion ,message, false);
	}

	void OnAuthors(int id)
	{
		// Hides both this dialog and the main menu before showing the authors dialog.
		Hide();
		GameAPI.Instance.HideDialog (DialogName.MainMenu);
		GameAPI.Instance.ShowDialog(DialogName.Authors);
	}

	void OnPvpNotification(int id)
	{
		SoundManager.Play(SoundName.Click);
		Config.PvpNotificationsOn = !Config.PvpNotificationsOn;
		UpdateButtons();
	}

	void UpdateButtons()
	{
		// Each toggle is drawn white when its setting is on and in BlueColor when it is off.
		// Camera mode 0 counts as on.
		if(Config.CameraMode == 0)
		{
			CamBtn.Color = Color.white;
			CamBtn.spriteText.Color = Color.white;
			CamBtn.spriteText.Text = Localization.Get(StringName.CamOn);
		}
		else
		{
			CamBtn.Color = BlueColor;
			CamBtn.spriteText.Color = BlueColor;
			CamBtn.spriteText.Text = Localization.Get(StringName.CamOff);
		}

		if(Config.MusicOn)
		{
			MusicBtn.Color = Color.white;
			MusicBtn.spriteText.Color = Color.white;
			MusicBtn.spriteText.Text = Localization.Get(StringName.MusicOn);
		}
		else
		{
			MusicBtn.Color = BlueColor;
			MusicBtn.spriteText.Color = BlueColor;
			MusicBtn.spriteText.Text = Localization.Get(StringName.MusicOff);
		}

		if(Config.SoundsOn)
		{
			SoundBtn.Color = Color.white;
			SoundBtn.spriteText.Color = Color.white;
			SoundBtn.spriteText.Text = Localization.Get(StringName.SoundsOn);
		}
		else
		{
			SoundBtn.Color = BlueColor;
			SoundBtn.spriteText.Color = BlueColor;
			SoundBtn.spriteText.Text = Localization.Get(StringName.SoundsOff);
		}

		if(Config.PvpNotificationsOn)
		{
			PvpNotificationBtn.Color = Color.white;
			PvpNotificationBtn.spriteText.Color = Color.white;
			PvpNotificationBtn.spriteText.Text = Localization.Get(StringName.PvpNotificationsOn);
		}
		else
		{
			PvpNotificationBtn.Color = BlueColor;
			PvpNotificationBtn.spriteText.Color = BlueColor;
			PvpNotificationBtn.spriteText.Text = Localization.Get(StringName.PvpNotificationsOff);
		}
	}

	void OnClose()
	{
		// The first checked radio button wins. If none is checked, ServerIndex stays as it was.
		for(int i=0; i<RadioButtonsList.buttons.Count; ++i)
		{
			if(((UIRadioBtn)RadioButtonsList.buttons[i]).Value)
			{
				Config.ServerIndex = i;
				break;
			}
		}

		SoundManager.Play(SoundName.Click);
		Hide();
	}

	void OnReset()
	{
		SoundManager.Play(SoundName.Click);
		ConfirmationDlg dialog = GameAPI.Instance.GetDialog(DialogName.Confirmation) as ConfirmationDlg;
		dialog.Caption.Text = Localization.Get(StringName.ResetSkillsCaption);
		dialog.Message.Text = Localization.Get(StringName.ResetSkillsQuestion);
		// OnResetConfirmed is passed as the first callback and null as the second.
		dialog.Show(OnResetConfirmed, null);
	}

	void OnResetConfirmed()
	{
		// Skills are reset before the main menu is refreshed, so the menu shows the reset values.
		Profile.Instance.ResetSkills(true);
		MainMenuDlg dialog = GameAPI.Instance.GetDialog(DialogName.MainMenu) as MainMenuDlg;
		dialog.UpdateDialog();
	}

	void OnDestroy()
	{
		MusicBtn.OnClick		-= OnMusic;
		SoundBtn.OnClick		-= OnSound;
		CamBtn.OnClick			-= OnCamera;
		PvpNotificationBtn.OnClick-= OnPvpNotification;

		ZoomBtn.OnClick			-= OnZoom;
		ClearTutorBtn.OnClick   -= OnClearTutorial;
        CheatsButton.OnClick    -= OnCheatsClick;
	}

	public void OnClearTutorial(int id)
	{
		GameAPI.Instance.TutorialGUI.ClearTutorial();
	}

	#endregion

}
