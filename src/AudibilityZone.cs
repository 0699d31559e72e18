/*
 * Sets up a yellow outlined zone with 36 sides and rebuilds it whenever the stored coefficient
 * stops matching the day-time audibility coefficient.
 */
using UnityEngine;

public class AudibilityZone : Zone
{

	protected override void Awake()
	{
		base.Awake();

		_CenterColor = new Color(0, 0, 0, 0);
		_FillColor = new Color(1, 1, 0, 0.3f);
		_EmptyColor = new Color(1, 1, 0, 0);
		_ZoneTriggerName = "AudibilityTrigger";
		_Line = true;
		_Sides = 36;
	}

	void LateUpdate()
	{
		if(_Coef != DayTimeSettings.Instance.AudiobilityCoef)
			Build();
	}

}
