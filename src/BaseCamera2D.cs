/*
 * Abstract camera API for subclasses: target following, hero centering, non-UI pointer hits and
 * zoom steps.
 */
using UnityEngine;

public abstract class BaseCamera2D: MonoBehaviour
{
	public abstract void SetTarget(Transform tm);
	public abstract bool CenterHero {get; set;}

	public abstract void NonUIHit(POINTER_INFO info);
	
	public abstract void ZoomOut();
	public abstract void ZoomIn();
	public abstract void ChangeZoom();
}
