using UnityEngine;

/// <summary>
/// A point of a base where the team's mobs come out.
/// </summary>
public class Spawner : MonoBehaviour
{
}
