/*
 * Forwards Unity trigger enter and exit callbacks to the optional EnterEvent and ExitEvent
 * delegates, skipping them when unset.
 */
using UnityEngine;
using System;

public class ZoneTrigger: MonoBehaviour
{
	public Action<Collider> EnterEvent;
	public Action<Collider> ExitEvent;

	private void OnTriggerEnter(Collider other)
	{
		if (EnterEvent != null)
		{
			EnterEvent(other);
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (ExitEvent != null)
		{
			ExitEvent(other);
		}
	} 
}
