/*
 * A one-button message dialog. Show sets the caption and text. Closing by button or Escape plays a
 * click, hides the dialog and then calls OnCloseEvent, which is not cleared and so runs on later
 * closes too.
 */
using UnityEngine;
using System;

public class MessageDlg : Dialog
{
	public SpriteText							Caption;
	public SpriteText							Message;
	public SpriteText							OkCaption;
	
	public Action								OnCloseEvent;

	#region Public

	public override void Init()
	{
		base.Init();
		_DialogName = DialogName.Message;

		OkCaption.Text = Localization.Get(StringName.Ok);
	}

	void OnClose()
	{
		SoundManager.Play(SoundName.Click);
		Hide();

		if(OnCloseEvent != null) OnCloseEvent();
	}

	public void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnClose();
		}
	}

	public void Show(string title, string message)
	{
		Caption.Text = title;
		Message.Text = message;

		Show();
	}

	#endregion
}
