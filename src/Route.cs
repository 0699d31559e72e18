using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path of waypoints along one lane of the map, walked by the mobs of one team.
/// </summary>
public class Route : MonoBehaviour
{
	public TeamType Team;
	public byte Lane;
	public List<Waypoint> Waypoints = new List<Waypoint>();
}
