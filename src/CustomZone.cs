/*
 * Moves the zone every frame to its target's local position, when a target is set.
 */
using UnityEngine;

public class CustomZone : Zone
{
	public Transform Target;

	void LateUpdate()
	{
		if(Target != null) {
			Vector3 pos = Target.localPosition;
			transform.localPosition = pos;
		}
	}
}
