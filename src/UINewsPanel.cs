/*
 * Fills a news panel with a title, body text and an optional link button from a NewsData. A click
 * on the button opens the stored link.
 */
using UnityEngine;

public class UINewsPanel : MonoBehaviour
{
	public SpriteText Title;
	public SpriteText Text;
	public UIButton Button;

	private string _Url;

	private void Start()
	{
		// Subscribes only once, in Start, so a panel can be set up again without adding handlers.
		Button.OnClick += OnClick;
	}

	public void Setup(NewsData newsData)
	{
		Title.Text = newsData.Title;
		Text.Text = newsData.Text;
		if (newsData.HasButton)
		{
			Vector3 localPosition = Button.transform.localPosition;
			localPosition.z = 0f;
			Button.transform.localPosition = localPosition;
			Button.enabled = true;
			Button.Text = newsData.ButtonCaption;
			_Url = newsData.ButtonLink;
		}
		else
		{
			// Without a button, it is pushed back to z 10 and disabled. The other branch resets z
			// to 0 to restore it.
			Vector3 localPosition = Button.transform.localPosition;
			localPosition.z = 10f;
			Button.transform.localPosition = localPosition;
			Button.enabled = false;
		}
	}

	private void OnClick(int id)
	{
		SoundManager.Play(SoundName.Click);
		Application.OpenURL(_Url);
	}
}
