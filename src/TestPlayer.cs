/*
 * Logs, under its own name, each collider entering or leaving the assigned zone trigger. It
 * subscribes in Start and unsubscribes when destroyed.
 */
using UnityEngine;

public class TestPlayer : MonoBehaviour
{
	public ZoneTrigger ZoneTrigger;


	// Use this for initialization
	void Start () {
		ZoneTrigger.EnterEvent += EnterHander;
		ZoneTrigger.ExitEvent += ExitHander;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy() {
		Debug.Log("Destroyed " + name);
		ZoneTrigger.EnterEvent -= EnterHander;
		ZoneTrigger.ExitEvent -= ExitHander;
	}

	void EnterHander(Collider obj)
	{	Debug.Log(name + " enter " +  obj.name); }

	void ExitHander(Collider obj)
	{	Debug.Log(name + " exit " + obj.name);	}

}
