/*
 * Global static flags for display, touch and zoom options, all writable.
 */
using UnityEngine;

public static class GUIConfig 
{
	public static bool Retina				=	false;

	public static bool OnTouch				=	true;
		
	public static bool ZoomTwoFinger		=	true;

	public static bool ShowUnitParams		=	true;
}
