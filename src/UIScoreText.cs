/*
 * Animates a numeric label toward a target value at constant speed over roughly Delay seconds,
 * snapping to the target on the frame it would overshoot. Calling SetValue with anim false jumps
 * immediately.
 */
using UnityEngine;

public class UIScoreText : MonoBehaviour 
{
	public float Delay;

	SpriteText _Text;
	int _TargetValue;
	float _VisibleValue;
	float _AnmiSpeed;

	void Awake()
	{
		_Text = gameObject.GetComponent<SpriteText> ();
	}

	public void SetValue( int value, bool anim = true )
	{
		_TargetValue = value;
		if (anim) 
		{
			// For example, going from 0 to 100 with Delay 2 moves 50 per second.
			_AnmiSpeed = ( value - VisibleValue ) / Delay;
		}
		else
		{
			VisibleValue = value;
		}
	}

	public float VisibleValue
	{
		get
		{
			return _VisibleValue;
		}
		private set
		{
			_VisibleValue = value;
			_Text.Text = _VisibleValue.ToString("f0"); 
		}
	}

	void Update ()
	{
		if( _AnmiSpeed == 0 ) 
		{
			return;
		}
		float delta = _AnmiSpeed * Time.deltaTime;
		// Stops when the next step would end farther from the target than staying put.
		if (Mathf.Abs( VisibleValue - _TargetValue ) < Mathf.Abs( VisibleValue + delta - _TargetValue ))
		{
			VisibleValue = _TargetValue;
			_AnmiSpeed = 0;
		}
		else
		{
			VisibleValue += delta;
		}
	}
}
