/*
 * Shows a sprite animation at a given position and is hidden on Awake. Play replaces the height
 * with 49 and restarts from frame 0.
 */
using UnityEngine;

public class MoveEffect : MonoBehaviour 
{
	Transform TM;
	PackedSprite _Sprite;

	protected void Awake()
	{
		_Sprite = GetComponent<PackedSprite>();
		TM = transform;
		SetVisible(false);
	}


	public void Play( Vector3 pos )
	{
		pos.y = 49;
		TM.localPosition = pos;
		SetVisible(true);
		_Sprite.Start();
		_Sprite.SetCurFrame( 0 );
		_Sprite.PlayAnim( 0 );
	}

	public void SetVisible( bool value )
	{
		_Sprite.Hide( !value );
		gameObject.SetActive(value);
	}
}
