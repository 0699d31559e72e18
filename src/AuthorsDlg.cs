/*
 * A dialog that shows the localized authors title and text. Closing it plays a click and returns
 * to the main menu. Calling OnCheat1 and then OnCheat2 resets the whole profile.
 */
using UnityEngine;

public class AuthorsDlg : Dialog
{
	public SpriteText Title;
	public SpriteText Text;

	bool _Cheat1;


	public override void Init()
	{
		base.Init();

		Title.Text = Localization.Get(StringName.Authors);
		Text.Text = Localization.Get(StringName.AuthorsText);
	}
	
	public override void Show()
	{
		base.Show();
	}

	private void OnClose()
	{
		SoundManager.Play(SoundName.Click);

		Hide();
		GameAPI.Instance.ShowDialog(DialogName.MainMenu);
	}


	private void OnCheat1()
	{
		// This is a toggle, so a second OnCheat1 disarms the reset before OnCheat2 can use it.
		this._Cheat1 = !this._Cheat1;
	}

	private void OnCheat2()
	{
		if (this._Cheat1)
		{
			this._Cheat1 = false;
			Profile.Instance.ResetAll();
		}
	}
}
