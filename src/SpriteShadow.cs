/*
 * Makes a translucent copy of the unit's sprite on Start and places it beside the original as a
 * drop shadow.
 */
using UnityEngine;

public class SpriteShadow : MonoBehaviour {

    public PackedSprite SpritePicture;
    [HideInInspector]
    public PackedSprite Shadow;
    public static Color ShadowColor = new Color(0,0,0,0.25f);
    public static float Angle = 135;
    public float Distance = 1;
    public float DepthOffset = -0.01f; //позиция спрайта тени относительно спрайта юнита, чтобы спрайты не накладывались друг на друга, что приводит к мерцанию.

    void Start () {
		 Shadow = Instantiate (SpritePicture) as PackedSprite;
		Shadow.transform.parent = transform;
		Shadow.transform.localRotation = Quaternion.identity;
		// Subtracting the object's own y rotation keeps the shadow direction fixed as the unit
		// turns; with Angle 135 and no rotation the offset is x 0.707, z -0.707 times Distance.
		float angle = Mathf.Deg2Rad * (-transform.localEulerAngles.y + Angle);
		Distance *= transform.localScale.x;
		Vector3 shadowPos = SpritePicture.transform.localPosition;
		shadowPos = shadowPos + new Vector3(Distance * Mathf.Sin (angle), DepthOffset, Distance * Mathf.Cos(angle));
		Shadow.transform.localPosition = shadowPos;
		Shadow.transform.localScale = SpritePicture.transform.localScale;
		Shadow.SetColor (ShadowColor);
	}
}
