// Stand-in for the EZ GUI asset's SpriteText (the asset is not on this machine): a text on the screen,
// which `show` prints while it is not hidden; its colour is kept but not shown, and colour tags in the text
// ("RGBA(r, g, b, a)", as a Color writes itself) colour what follows and are not printed. Every set of Text
// raises TextChangedEvent (a project addition to the asset).
using System;
using UnityEngine;

public class SpriteText : MonoBehaviour, IShown
{
	// A nominal glyph width, in the units of the sprite sizes: nothing is drawn.
	const float GlyphWidth = 10f;
	static readonly SpriteFont _Font = new SpriteFont();

	string _Text = string.Empty;
	bool _Hidden;
	// The text of a control, which the control prints itself.
	internal bool _OfControl;

	public Color color = Color.white;
	public Action TextChangedEvent;

	public string Text
	{
		get { return _Text; }
		set
		{
			_Text = value ?? string.Empty;
			if (TextChangedEvent != null) TextChangedEvent();
		}
	}

	public string text
	{
		get { return Text; }
		set { Text = value; }
	}

	public SpriteFont SpriteFont { get { return _Font; } }

	/// <summary>The width the text would take: its length times a nominal glyph width.</summary>
	public float GetWidth(string text) { return string.IsNullOrEmpty(text) ? 0f : text.Length * GlyphWidth; }

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void SetColor(Color value) { color = value; }

	public void Hide(bool value) { _Hidden = value; }
	public bool IsHidden() { return _Hidden; }
	public bool IsVisible { get { return !_Hidden; } }

	string IShown.Shown { get { return _Hidden || _OfControl ? null : System.Text.RegularExpressions.Regex.Replace(_Text, @"RGBA\([^)]*\)", string.Empty); } }
}
