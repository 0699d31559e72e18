/*
 * Zone shape with defaults of radius 4, angle 120 and back distance 1; Clone copies all four
 * fields into a new instance.
 */
using System;

[Serializable]
public class ZoneParams
{
	public ZoneType ZoneType;
	public float    Radius;
	public float    Angle;
	public float    BackDistance;

	public ZoneParams()
	{
		Radius   = 4.0f;
		Angle    = 120.0f;
		BackDistance = 1.0f;
	}

	/// <summary>
	/// Member-wise copy of value fields, so edits to the clone leave the source unchanged.
	/// </summary>
	public ZoneParams Clone()
	{
		return new ZoneParams()
		{
			ZoneType = this.ZoneType,
			Radius   = this.Radius, 
			Angle    = this.Angle,
			BackDistance = this.BackDistance
		};
	}
}
