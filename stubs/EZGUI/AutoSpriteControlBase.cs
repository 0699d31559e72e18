// Stand-in for the EZ GUI asset's AutoSpriteControlBase, the base of its controls (the asset is not on this
// machine): a control's text and whether it takes input; its sprite part is AutoSpriteBase. The control
// prints its own text in `show`; its spriteText, made when first asked for, holds that text from then on.
using UnityEngine;

public class AutoSpriteControlBase : AutoSpriteBase
{
	string _Text = string.Empty;
	SpriteText _Label;

	public bool controlIsEnabled = true;

	public virtual string Text
	{
		get { return _Label != null ? _Label.Text : _Text; }
		set
		{
			if (_Label != null) _Label.Text = value;
			else _Text = value ?? string.Empty;
		}
	}

	/// <summary>The text object of the control, on a child "spriteText"; setting its Text sets the control's.</summary>
	public SpriteText spriteText
	{
		get
		{
			if (_Label == null)
			{
				var child = new GameObject("spriteText");
				child.transform.SetParent(transform, false);
				_Label = child.AddComponent<SpriteText>();
				_Label._OfControl = true;
				_Label.Text = _Text;
			}
			return _Label;
		}
	}
}
