/// <summary>
/// Dialog that shows a caption while a request waits for a reply.
/// </summary>
public class WaitingResponseDlg : Dialog
{
	public SpriteText	Caption;
	
	public override void Init()
	{
		base.Init();
		
		_DialogName		=	DialogName.WaitingResponse;
	}
	
	public void Show(string title)
	{
		base.Show();
		Caption.Text	=	title;
	}
}
