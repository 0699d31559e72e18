// Stand-in for the EZ GUI asset's UIRadioBtn (the asset is not on this machine): a button that is on or off,
// one on at a time in its group. Its group is the radio buttons with the same radioGroup number under the
// same parent object. `press PATH` turns it on and calls the method named methodToInvoke on
// scriptWithMethodToInvoke; `show` prints "(o) Text" when on and "( ) Text" when off.
using UnityEngine;

public class UIRadioBtn : AutoSpriteControlBase, IShown, IPressable
{
	/// <summary>The group number, set by the scene; buttons under different parents, or with no parent, are
	/// never in one group.</summary>
	public int radioGroup;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;

	bool _Value;

	/// <summary>On or off; turning it on turns the others of its group off.</summary>
	public bool Value
	{
		get { return _Value; }
		set
		{
			_Value = value;
			if (!value) return;
			Transform parent = transform.parent;
			if (parent == null) return;
			foreach (Transform sibling in parent)
				foreach (UIRadioBtn other in sibling.GetComponents<UIRadioBtn>())
					if (other != this && other.radioGroup == radioGroup) other._Value = false;
		}
	}

	string IShown.Shown { get { return IsHidden() ? null : (_Value ? "(o) " : "( ) ") + Text + (controlIsEnabled ? string.Empty : " (disabled)"); } }

	bool IPressable.Press()
	{
		if (IsHidden() || !controlIsEnabled) return false;
		Value = true;
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		return true;
	}
}
