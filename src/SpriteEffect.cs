/*
 * Starts its packed sprite and sets a white tint whose alpha can be changed.
 */
using UnityEngine;

public class SpriteEffect : MonoBehaviour
{
	public PackedSprite Sprite;
	// Use this for initialization
	void Start ()
	{
		Sprite.Start();
		SetAlpha(1);
	}
	
	public void SetAlpha(float value)
	{
		Sprite.Color = new Color(1,1,1,value);
	}
}
