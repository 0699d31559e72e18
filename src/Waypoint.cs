using UnityEngine;

/// <summary>
/// A point of a route; a mandatory one may not be skipped.
/// </summary>
public class Waypoint : MonoBehaviour
{
	public bool Mandatory;
}
