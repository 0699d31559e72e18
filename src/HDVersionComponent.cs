/*
 * Keeps its GameObject active only when the HD config flag is set.
 */
using UnityEngine;

public class HDVersionComponent : MonoBehaviour
{
	private void Awake()
	{
		gameObject.SetActive(Config.HD);
	}
}
