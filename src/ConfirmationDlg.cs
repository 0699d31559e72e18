using System;

using UnityEngine;

/// <summary>
/// Yes/No dialog. Callers pass their callbacks through Show(okEvent, cancelEvent).
/// </summary>
public class ConfirmationDlg : Dialog
{
    #region Public Exposed To Editor
    public SpriteText Caption;

    public SpriteText Message;

    public SpriteText OkCaption;
    public SpriteText CancelCaption;
    #endregion Public Exposed To Editor

    #region Private Vars

    private System.Action _OkEvent;

    private System.Action _CancelEvent;

    #endregion Private Vars

    #region Protected Funcs

    public override void Init()
    {
        base.Init();
        _DialogName = DialogName.Confirmation;
        OkCaption.Text = Localization.Get(StringName.Yes);
        CancelCaption.Text = Localization.Get(StringName.No);
    }
    #endregion ProtectedFuncs

    #region Private Funcs
   
    private void OnOK()
    {
        OnClick(_OkEvent);
    }

    private void OnClose()
    {
        OnClick(_CancelEvent);
    }

    private void OnClick(System.Action action)
    {
        SoundManager.Play(SoundName.Click);
        // Hiding first lets the callback open another dialog, including this one, without being
        // hidden again afterwards.
        Hide();
        // Callbacks are cleared before the click runs, so a later Escape cannot replay an old action
        // and a callback that reopens this dialog keeps its new callbacks.
        _CancelEvent = null;
        _OkEvent = null;
        if(action!=null)
        {
            action();
        }
    }
    public override void Hide()
    {
        base.Hide();

        // Resets the button captions in case a caller changed them for one use.
        OkCaption.Text = Localization.Get(StringName.Yes);
        CancelCaption.Text = Localization.Get(StringName.No);
    }

    #endregion Private Funcs

    #region Unity Events
    public void Update()
    {
        // Escape counts as cancel; Update runs only while the dialog is shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClose();
        }
    }

    public void Show(System.Action okEvent, System.Action cancelEvent = null)
    {
        _OkEvent = okEvent;
        _CancelEvent = cancelEvent;
        Show();
    }
    #endregion UnityEvents
}
