// Stand-in for the EZ GUI asset's UIManager (the asset is not on this machine): the scene's input manager
// singleton. There is no on-screen keyboard here, so its keyboard events never fire. A touch that hits no
// control (the typed line `tap X Z`) goes to the non-UI hit delegates.
using System;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public static UIManager instance { get; private set; }

	public bool blockInput;
	public Action KeyboardShowEvent;
	public Action KeyboardHideEvent;

	public delegate void NonUIHitDelegate(POINTER_INFO ptr);

	NonUIHitDelegate _NonUIHit;

	void Awake() { instance = this; }

	public void AddNonUIHitDelegate(NonUIHitDelegate del) { _NonUIHit += del; }
	public void RemoveNonUIHitDelegate(NonUIHitDelegate del) { _NonUIHit -= del; }

	/// <summary>A tap at a point of the screen that no control takes.</summary>
	internal void Tap(Vector3 screenPos)
	{
		if (_NonUIHit != null) _NonUIHit(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, devicePos = screenPos });
	}
}
