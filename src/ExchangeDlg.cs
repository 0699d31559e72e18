using UnityEngine;

/// <summary>
/// Offers coins for the stars a purchase lacks. Callers subscribe to OKEvent and CloseEvent before Show and
/// unsubscribe in their handlers.
/// </summary>
public class ExchangeDlg : Dialog
{
    #region Public Exposed To Editor
    public SpriteText Caption;
    public SpriteText StarCost;
    public SpriteText MCoinCost;
    #endregion Public Exposed To Editor

    public System.Action OKEvent;
    public System.Action CloseEvent;

    public override void Init()
    {
        base.Init();
        _DialogName = DialogName.Exchange;
    }

    private void OnOK()
    {
        OnClick(OKEvent);
    }

    private void OnClose()
    {
        OnClick(CloseEvent);
    }

    private void OnClick(System.Action action)
    {
        SoundManager.Play(SoundName.Click);
        Hide();
        if (action != null)
        {
            action();
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClose();
        }
    }
}
