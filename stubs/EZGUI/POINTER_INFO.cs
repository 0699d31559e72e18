// Stand-in for the EZ GUI asset's POINTER_INFO, what a touch or the mouse did (the asset is not on this
// machine): the kind of event, where the pointer is and how far it moved, in screen pixels.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		DRAG,
		TAP,
	}

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 inputDelta;
}
