/*
 * A popup with two modes: a text-input prompt whose OK button enables only for valid text, and a
 * message with a single OK button. Each public Show picks the mode through Setup, stores the
 * callback and then activates the box. The input mode also subscribes to keyboard show/hide events
 * to move the box while the keyboard is up. Hide and OnDisable remove those subscriptions.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class MessageBoxGUI : MonoBehaviour
{
	public SpriteText							Caption;
	public SpriteText							Message;
	public SpriteText							WarningMessage;
	public UITextField							TextInput;
	public UIButton								CloseButton;
	public UIButton								OkButton;
    public int                                  MinChars = 1;
    public int                                  MaxChars = 12;
	
	Action 										_OkEvent;
	Action 										_CloseEvent;
	Action<string>							    _InputTextEvent;
    Regex                                       _Regex;
	MessageBoxType								_Type;

	enum MessageBoxType
	{
		InputText = 0,
		YesButton = 1,
	}

	#region Public

	void Awake()
	{
		Vector3 v = gameObject.transform.localPosition;
		v.x = v.y = 0;
		gameObject.transform.localPosition = v;
        // The pattern accepts one or more word characters (letters, digits, underscore), so any
        // space or punctuation makes the text invalid. The field's maxLength is taken from
        // MaxChars as it stands at Awake.
        _Regex = new Regex(@"^\w+$");
        TextInput.maxLength = MaxChars;
	}

    public void Update()
    {
        if (_Type != MessageBoxType.InputText)
        {
            OkButton.controlIsEnabled = true;
            return;
        }

        // Re-checked every frame so OK enables as soon as the typed text becomes valid, and the
        // warning shows while it is not.
        OkButton.controlIsEnabled = IsValidText();
        WarningMessage.Hide(OkButton.controlIsEnabled);
    }

	public void Hide()
	{
		Unsubsribe();
		gameObject.SetActive(false);
	}

	void Show()
	{
		gameObject.SetActive(true);
        // Runs the validation at once, so the OK button and warning are correct before the next
        // frame.
        Update();
	}

	public void Show(string title, string inputText, Action<string> inputTextDelegate)
	{
        Setup(MessageBoxType.InputText);
		_InputTextEvent = inputTextDelegate;
		Caption.Text = title;
		TextInput.Text = string.Empty;
        // inputText is used as a format string, and its {0} receives MaxChars.
        WarningMessage.Text = string.Format(inputText, MaxChars);
		Subsribe();
		Show();
	}

	void Subsribe()
	{
		UIManager.instance.KeyboardShowEvent += KeyboardShowHandler;
		UIManager.instance.KeyboardHideEvent += KeyboardHideHandler;
	}

	void Unsubsribe()
	{
		UIManager.instance.KeyboardShowEvent -= KeyboardShowHandler;
		UIManager.instance.KeyboardHideEvent -= KeyboardHideHandler;
	}

	void KeyboardShowHandler()
	{
		// Lifts the box to y = 180 while the on-screen keyboard is shown. KeyboardHideHandler puts
		// it back at the origin.
		Vector3 v = transform.localPosition;
		v.x = 0;
		v.y = 180;
		transform.localPosition = v;
	}

	void KeyboardHideHandler()
	{
		Vector3 v = transform.localPosition;
		v.x = v.y = 0;
		transform.localPosition = v;
	}

	void OnDisable()
	{
		Unsubsribe();
	}

	public void Show(string title, string message, Action okDelegate)
	{
		Setup(MessageBoxType.YesButton);
		_OkEvent = okDelegate;
		Caption.Text = title;
		Message.Text = message;
		Show();
	}

	#endregion


	#region Private

	void OnOK()
	{
		// Callbacks are copied and cleared before hiding and invoking them, so a callback that
		// reopens the box with new callbacks keeps those. _Type is not cleared, so the switch
		// still sees the mode that was shown.
		Action okEvent = _OkEvent;
		Action<string> inputTextDeleate = _InputTextEvent;
		ClearEvents();
		Hide();

		switch(_Type)
		{
			case MessageBoxType.InputText:
				if(inputTextDeleate != null) inputTextDeleate(TextInput.Text);
				break;
			case MessageBoxType.YesButton:
				if(okEvent != null) okEvent();
				break;
		}
	}

	void OnClose()
	{
		Action closeEvent = _CloseEvent;
		ClearEvents();
		Hide();

		if(closeEvent != null) closeEvent();
	}

	void ClearEvents()
	{
		_OkEvent			= null;
		_CloseEvent			= null;
		_InputTextEvent		= null;
	}

	void Setup(MessageBoxType type)
	{
		_Type = type;
		switch(_Type)
		{
			case MessageBoxType.InputText:
				OkButton.Text = Localization.Get(StringName.Ok);
				Message.Hide(true);
				CloseButton.Hide(true);
				TextInput.Hide(false);
                WarningMessage.Hide(false);
				break;
			case MessageBoxType.YesButton:
				OkButton.Text = Localization.Get(StringName.TryAgain);
				Message.Hide(false);
				CloseButton.Hide(true);
				TextInput.Hide(true);
                WarningMessage.Hide(true);
				break;
		}
	}

    private bool IsValidText()
    {
        // With the defaults 1 to 12: empty text fails the length check, "ab c" fails the pattern,
        // and "player_1" passes.
        if (TextInput.Text.Length < MinChars || TextInput.Text.Length > MaxChars)
        {
            return false;
        }

        return _Regex.IsMatch(TextInput.Text);
    }

	#endregion
}
