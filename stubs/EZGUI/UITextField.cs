// Stand-in for the EZ GUI asset's UITextField (the asset is not on this machine): `type PATH TEXT` enters
// text into it, cut at maxLength as the keyboard would, and commits it, which calls the method named
// methodToInvoke on scriptWithMethodToInvoke.
using UnityEngine;

public class UITextField : AutoSpriteControlBase, IShown, ITypable
{
	public int maxLength;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;

	string IShown.Shown { get { return IsHidden() ? null : "<" + Text + "|>"; } }

	bool ITypable.Type(string text)
	{
		if (IsHidden() || !controlIsEnabled) return false;
		Text = maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		return true;
	}
}
