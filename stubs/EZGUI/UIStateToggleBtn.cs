// Stand-in for the EZ GUI asset's UIStateToggleBtn, a button that steps through named states (the asset is
// not on this machine): `press PATH` moves it to its next state; `show` prints its text and state.
using System;
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase, IShown, IPressable
{
	// The states of the game's toggles (its check boxes), in the order a press goes through them.
	static readonly string[] States = { "Normal", "Selected" };

	int _State;

	public string StateName { get { return States[_State]; } }

	/// <summary>Goes to the state of that name; an unknown name is reported and changes nothing.</summary>
	public void SetToggleState(string name)
	{
		int state = Array.IndexOf(States, name);
		if (state < 0) Debug.LogError("UIStateToggleBtn " + this.name + " has no state " + name);
		else _State = state;
	}

	string IShown.Shown { get { return IsHidden() ? null : "[" + Text + "] " + StateName + (controlIsEnabled ? string.Empty : " (disabled)"); } }

	bool IPressable.Press()
	{
		if (IsHidden() || !controlIsEnabled) return false;
		_State = (_State + 1) % States.Length;
		return true;
	}
}
