// Stand-in for the EZ GUI asset's UIManager (the asset is not on this machine): the scene's input manager
// singleton. There is no on-screen keyboard here, so its keyboard events never fire.
using System;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public static UIManager instance { get; private set; }

	public bool blockInput;
	public Action KeyboardShowEvent;
	public Action KeyboardHideEvent;

	void Awake() { instance = this; }
}
