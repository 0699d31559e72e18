/*
 * Holds defaults for a day and night cycle: its length, start time, night visibility and
 * audibility multipliers, and four time marks alongside four colors.
 */
using UnityEngine;

public class DayTimeDesc
{
	public bool DayOnly = true;
	
	public float Length = 60f;
	
	public float NightVisibilityCoef = 0.7f;
	public float NightAudibilityCoef = 1.3f;
	
	public float StartTime = 12f;
	
	public float[] DayTimes = new float[4] {5f, 8f, 20f, 23f};
	public Color[] Colors = new Color[4] { new Color(0.45f, 0.45f, 0.37f),
		new Color(0.5f, 0.5f, 0.5f),
		new Color(0.5f, 0.37f, 0.3f),
		new Color(0.25f, 0.25f, 0.4f)
	};
}
