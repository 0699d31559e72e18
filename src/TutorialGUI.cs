/*
 * Tutorial overlay that shows a message in a bubble whose tail points at a target object, either
 * in one of four corner directions or centered without a tail. Init places the overlay at the
 * named camera's position, moves its whole hierarchy to one layer and hides it. Any key or mouse
 * press closes it and raises CloseEvent. ClearTutorial resets the PlayerPrefs flags of the named
 * tutorials to 0.
 */
using UnityEngine;

public class TutorialGUI : MonoBehaviour
{
	public SpriteText 	Message;
	public Transform 	Tips;
	public GameObject	Tail;
	/// <summary>
	/// Offset from the target in x and y; the chosen case flips the signs.
	/// </summary>
	public Vector2		distance;
	
	public System.Action	CloseEvent;
	
	public void Init(string cameraName, int layer = 0)
	{
		Camera parent = GameObject.Find(cameraName).GetComponent<Camera>();
		Vector3 pos = parent.transform.position;
		// The overlay keeps its own z, so only x and y follow the camera.
		pos.z = transform.localPosition.z;
		transform.localPosition = pos;
		
		MoveToLayer(transform, layer);
		
		Hide();
	}
	
	public void ClearTutorial()
	{
		PlayerPrefs.SetInt("LobbyTutorial1", 0);
		PlayerPrefs.SetInt("LobbyTutorial2", 0);
		PlayerPrefs.SetInt("LobbyTutorial3", 0);
		
		PlayerPrefs.SetInt("StartMissionTutorial", 0);

		PlayerPrefs.SetInt("ShopTutorial", 0);
		PlayerPrefs.SetInt("MedkitTutorial", 0);
		PlayerPrefs.SetInt("GrenadeTutorial", 0);
		PlayerPrefs.SetInt("RepairkitTutorial", 0);
	}
	
	/// <summary>
	/// Sets the layer on the root and, recursively, on every descendant.
	/// </summary>
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach(Transform t in root)
		{
			MoveToLayer(t, layer);
		}
	}
	
	public void Close()
	{
		Hide();
		
		if(CloseEvent != null)
			CloseEvent();
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void Show(string message, GameObject aim, int type = 5)
	{
		Message.Text			=	message;
		Tail.SetActive(true);
		
		// Cases 0 to 3 offset the bubble into a quadrant and mirror it through the scale signs.
		// For example, case 3 uses (-distance.x, -distance.y, -7) with scale (-1, -1). Any other
		// value, such as the default 5, centers the bubble and hides the tail.
		switch(type)
		{
			//top-right
			case 0:
				Tips.localPosition	=	aim.transform.position + new Vector3(distance.x, distance.y, -7f);
				// The text sits one unit nearer (z - 1) than the bubble, so it draws on top.
				Message.gameObject.transform.localPosition	= Tips.localPosition + new Vector3(0, 0, -1);
				Tips.localScale		=	new Vector3(1, 1);
				break;
			case 1:
				Tips.localPosition	=	aim.transform.position + new Vector3(distance.x, -distance.y, -7f);
				Message.gameObject.transform.localPosition	= Tips.localPosition + new Vector3(0, 0, -1);
				Tips.localScale		=	new Vector3(1, -1);
				break;
			case 2:
				Tips.localPosition	=	aim.transform.position + new Vector3(-distance.x, distance.y, -7f);
				Message.gameObject.transform.localPosition	= Tips.localPosition + new Vector3(0, 0, -1);
				Tips.localScale		=	new Vector3(-1, 1);
				break;
			case 3:
				Tips.localPosition	=	aim.transform.position + new Vector3(-distance.x, -distance.y, -7f);
				Message.gameObject.transform.localPosition	= Tips.localPosition + new Vector3(0, 0, -1);
				Tips.localScale		=	new Vector3(-1, -1);
				break;
			default:
				Tips.localPosition	=	new Vector3(0, 0, -7);
				Message.gameObject.transform.localPosition	= Tips.localPosition + new Vector3(0, 0, -1);
				Tips.localScale		=	new Vector3(1, 1);
				Tail.SetActive(false);
				break;
		}
		gameObject.SetActive(true);
	}
	
    public void Update()
    {
		// anyKeyDown also counts mouse buttons, so a click closes the tip.
		if(Input.anyKeyDown)
		{
			Close();
		}
    }
}
