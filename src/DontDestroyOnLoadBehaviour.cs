/*
 * Keeps the object it is attached to alive across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoadBehaviour : UnityEngine.MonoBehaviour {	
	void Awake() {
		DontDestroyOnLoad(this);
	}
}
