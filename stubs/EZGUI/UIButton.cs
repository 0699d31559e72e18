// Stand-in for the EZ GUI asset's UIButton (the asset is not on this machine): `press PATH` clicks it, which
// calls its OnClick delegate with its ID and the method named methodToInvoke on scriptWithMethodToInvoke.
using System;
using UnityEngine;

public class UIButton : AutoSpriteControlBase, IShown, IPressable
{
	public int ID;
	public Action<int> OnClick;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;

	string IShown.Shown { get { return IsHidden() ? null : "[" + Text + "]" + (controlIsEnabled ? string.Empty : " (disabled)"); } }

	bool IPressable.Press()
	{
		if (IsHidden() || !controlIsEnabled) return false;
		if (OnClick != null) OnClick(ID);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		return true;
	}
}
