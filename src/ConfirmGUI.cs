/*
 * Shows a confirmation dialog with caption, message and optional checkbox, and reports the choice
 * through callbacks. Callers assign YesEvent, NoEvent or CloseEvent, then call Show; Yes and No
 * pass whether the checkbox is selected. Each button and Escape plays a click, invokes its
 * callback if set, then hides the dialog.
 */
using System;
using UnityEngine;

public class ConfirmGUI : MonoBehaviour
{
	public SpriteText Caption;
	public SpriteText Message;

	public UIButton YesBtn;
	public UIButton NoBtn;
	public UIButton CloseBtn;
	public UIStateToggleBtn CheckBox;

	public Action<bool> YesEvent;
	public Action<bool> NoEvent;
	public Action CloseEvent;

	private void Awake ()
	{
		Camera cameraGUI = GameObject.Find("CameraGUI").GetComponent<Camera>();
		Vector3 upperCenter = cameraGUI.transform.position;
		// Keeps the dialog's own depth so only x and y follow the camera.
		upperCenter.z = transform.localPosition.z;
		transform.localPosition = upperCenter;

		CloseBtn.OnClick += OnClose;
		YesBtn.OnClick += OnYes;
		NoBtn.OnClick += OnNo;

		YesBtn.Text = Localization.Get(StringName.Yes);
		NoBtn.Text = Localization.Get(StringName.No);
	}

	private void OnNo(int obj)
	{
		SoundManager.Play(SoundName.Click);
		if (NoEvent != null)
			NoEvent(DontAskAnyMore);
		Hide();
	}

	private void OnYes(int id)
	{
		SoundManager.Play(SoundName.Click);
		if (YesEvent != null)
			YesEvent(DontAskAnyMore);
		Hide();
	}

	private bool DontAskAnyMore
	{
		// Show resets the state to "Normal", so each showing starts unchecked.
		get { return CheckBox.StateName == "Selected"; }
	}

	private void OnClose(int id)
	{
		SoundManager.Play(SoundName.Click);
		if (CloseEvent != null)
			CloseEvent();
		Hide();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show(string caption, string message, string check)
	{
		Caption.Text = caption;
		Message.Text = message;
		CheckBox.Text = check;
		CheckBox.Hide(false);
		CheckBox.SetToggleState("Normal");
		gameObject.SetActive(true);
	}

	public void Show(string caption, string message, string check, bool hideCheck)
	{
		if (hideCheck)
		{
			Caption.Text = caption;
			Message.Text = message;
			// The checkbox label keeps its previous text here, but the hidden box is still reset.
			CheckBox.Hide(true);
			CheckBox.SetToggleState("Normal");
			gameObject.SetActive(true);
		}
		else
		{
			Caption.Text = caption;
			Message.Text = message;
			CheckBox.Text = check;
			CheckBox.Hide(false);
			CheckBox.SetToggleState("Normal");
			gameObject.SetActive(true);
		}
	}
	
	
	public void Update()
	{
		// Update runs only while the dialog is active, so Escape closes it only when shown.
		if (Input.GetKeyDown(KeyCode.Escape))
			OnClose(0);
	}
}
