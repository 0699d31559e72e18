// Stand-in for the EZ GUI asset's SpriteText (the asset is not on this machine): a text on the screen,
// which `show` prints while it is not hidden; its colour is kept but not shown.
using UnityEngine;

public class SpriteText : MonoBehaviour, IShown
{
	string _Text = string.Empty;
	bool _Hidden;

	public Color color = Color.white;

	public string Text
	{
		get { return _Text; }
		set { _Text = value ?? string.Empty; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void SetColor(Color value) { color = value; }

	public void Hide(bool value) { _Hidden = value; }
	public bool IsHidden() { return _Hidden; }
	public bool IsVisible { get { return !_Hidden; } }

	string IShown.Shown { get { return _Hidden ? null : _Text; } }
}
