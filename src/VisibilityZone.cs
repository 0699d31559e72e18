/*
 * Draws the area visible from the parent as a flat colored mesh. In raycast mode it builds a
 * closed border polygon around the parent: either a circle, or a forward sector plus a shorter
 * back arc. It then collects segment endpoints from the fog-of-war objects tracked by its enter
 * and exit handlers and clips them to that border. All segments go to the shared
 * VisibilityAlgorithm, and the vertices it returns are fanned into triangles. Without raycast it
 * falls back to Zone's plain shapes, and LateUpdate decides when to rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class VisibilityZone: Zone
{
	private const float HalfPI = 1.5707964f;
	
	public bool Raycast;
	/// <summary>
	/// Only matters with Raycast: a static zone is built once, in its first LateUpdate, while a
	/// non-static one rebuilds every frame.
	/// </summary>
	public bool Static;
	private bool _Build;

	/// <summary>
	/// Border vertices read as a closed loop: edge i runs from entry i to entry (i+1) modulo the
	/// length.
	/// </summary>
	private Vector3[] _BorderSegments;
	/// <summary>
	/// Endpoints read in pairs, entries 2k and 2k+1 forming one segment; created only in raycast
	/// mode and refilled on each build.
	/// </summary>
	private List<Vector3> _InnerSegements;

	private List<FogOfWarObject> _FogOfWarObjects;
	
	public VisibilityZone()
	{
	}

	protected override void Awake()
	{
		// Runs first so the base captures the parent transform before the raycast branch below
		// detaches this object.
		base.Awake();
		_FogOfWarObjects = new List<FogOfWarObject>();
		_ZoneTriggerName = "VisibilityTrigger";
		if (Raycast)
		{
			// Detached, with identity rotation, because GenerateZone places vertices at the
			// parent's position plus offsets, so no parent transform may move or rotate them
			// again.
			_TM.parent = null;
			_TM.localPosition = new Vector3(0,90,0);
			_TM.localRotation = Quaternion.identity;

			_InnerSegements = new List<Vector3>();
		}
	}

	private class Point
	{
		public Vector3 Pos;
		public float Angle;
		
		public Point(Vector3 pos)
		{
			Pos = pos;
			Angle = Mathf.Atan2(Pos.z, Pos.x) + HalfPI;
		}
	}

	private class Segment
	{
		public Point A;
		public Point B;
		
		public Segment(Point a, Point b)
		{
			A = a;
			B = b;
		}
	}

	private void LateUpdate()
	{
		// A destroyed parent compares equal to null in Unity, so the zone removes itself instead
		// of drawing around a missing origin.
		if (_ParentTM == null)
		{
			Destroy(gameObject);
			return;
		}

		if (_Build == false && Raycast)
		{
			if (Static)
			{
				_Build = true;
			}
			
			Build();
		}
	}
	
	public override void BuildTrigger()
	{
		base.BuildTrigger ();
	}
	
	public override void Build()
	{

		if (Raycast)
		{
			GenerateZone();
		}
		else
		{
			base.Build ();
		}
	}

	private int Compare(Point a, Point b)
	{
		//Will generate region start from 0 deg (along 'x' axis).

		if (a.Angle > b.Angle)
		{
			return (1);
		}
		else if (a.Angle < b.Angle)
		{
			return (-1);
		}
		
		return (0);
	}

	private void GenerateZone()
	{
		//Setup defaults.

		_Sides = 24;
		
		BuildTrigger();
		
		// The algorithm is a shared singleton, so segments from earlier runs are cleared before
		// this zone adds its own.
		VisibilityAlgorithm.Instance.Clear();

		Vector3 origin = _ParentTM.localPosition;
		
		//Append border segments.

		switch (_ZoneParams.ZoneType)
		{
		case ZoneType.Circle:
			_BorderSegments = GenerateCircleVertices();
			break;
		case ZoneType.Sector:
			_BorderSegments = GenerateSectorVertices();
			break;
		}

		for (int i = 0; i < _BorderSegments.Length; i++)
		{
			VisibilityAlgorithm.Instance.AddSegment(_BorderSegments[i], _BorderSegments[(i+1) % _BorderSegments.Length]);
		}

		
		_InnerSegements.Clear();

		//Append FogOfWars segments.

		if (_FogOfWarObjects.Count > 0)
		{
			for(int i = 0; i < _FogOfWarObjects.Count; i ++)
			{
				_FogOfWarObjects[i].GetGeometry(origin, _InnerSegements);
				
			}


			// Clips each segment to the border before it reaches the algorithm, so segments
			// crossing the outline end on it.
			for(int i = 0; i < _InnerSegements.Count; i+=2)
			{
				if (ProcessSegment(i) == false)
				{
					i -=2;
				}
			}

			for(int i = 0; i < _InnerSegements.Count; i+=2)
			{
				VisibilityAlgorithm.Instance.AddSegment(_InnerSegements[i], _InnerSegements[i+1]);
			}
		}
		
		_Vertices = VisibilityAlgorithm.Instance.Run(origin.x, origin.z);
		
		_Colors = new Color[_Vertices.Length];
		for (int i = 0; i < _Vertices.Length; i++)
		{
			_Colors[i] = _FillColor;
		}

		// Fan around vertex 0: with 5 vertices this gives (0,2,1), (0,3,2), (0,4,3) and (0,1,4),
		// the last wrapping to vertex 1 to close the shape.
		_Triangles = new int[3 * (_Vertices.Length - 1)];
		int n = 0;
		
		for (int i = 1; i < _Vertices.Length; i++)
		{
			bool notlast = (i != _Vertices.Length - 1);
			
			_Triangles[n++] = 0;
			_Triangles[n++] = notlast ? i + 1 : 1;
			_Triangles[n++] = i;
		}
		
		UpdateMeshDefault();
	}

	private bool ProcessSegment(int index)
	{
		//Trimm inner segment, so it will to be bounded by outer border.
		
		Vector3 a = _InnerSegements[index];
		Vector3 b = _InnerSegements[index + 1];
		Vector3 intersection;
		
		for (int i = 0; i < _BorderSegments.Length; i++)
		{
			Vector3 c = _BorderSegments[i];
			Vector3 d = _BorderSegments[(i + 1) % _BorderSegments.Length];
			

			if (SegmentIntersection(c,d,a,b,out intersection))
			{
				// The piece from b to the crossing, tested by its middle, which is off the border line.
				if (SegmentInFrontOf(b,0.5f*(b+intersection),c,d))
				{
					// The border edge lies in front of the piece toward b, so b is the outside end
					// and is moved back to the crossing.
					_InnerSegements[index+1] = intersection;

				}
				else
				{
					// Otherwise a is the outside end and moves to the crossing instead.
					_InnerSegements[index] = intersection;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Whether the segments c-d and a-b cross strictly inside both, on the XZ plane; p is the crossing point.
	/// </summary>
	private bool SegmentIntersection(Vector3 c, Vector3 d, Vector3 a, Vector3 b, out Vector3 p)
	{
		p = Vector3.zero;
		float x1 = d.x - c.x;
		float z1 = d.z - c.z;
		float x2 = b.x - a.x;
		float z2 = b.z - a.z;
		// den is the 2D cross product of both directions; it is zero for parallel or collinear
		// segments, which count as not crossing.
		float den = -x2 * z1 + x1 * z2;
		if (den == 0f)
		{
			return false;
		}
		float s = (-z1 * (c.x - a.x) + x1 * (c.z - a.z)) / den;
		float t = (x2 * (c.z - a.z) - z2 * (c.x - a.x)) / den;
		// t runs along c-d and s along a-b; the strict bounds reject crossings at an endpoint.
		// Example: c=(0,0,0), d=(2,0,0), a=(1,0,-1), b=(1,0,1) give den 4, s = t = 0.5 and p =
		// (1,0,0).
		if (s <= 0f || s >= 1f || t <= 0f || t >= 1f)
		{
			return false;
		}
		p = new Vector3(c.x + t * x1, c.y, c.z + t * z1);
		return true;
	}

	private bool LeftOf(Vector3 s1, Vector3 s2, Vector3 p)
	{
		// Sign of the XZ cross product of s1→s2 and s1→p; with s1 at the origin and s2=(1,0,0) the
		// cross is just p.z, so z = -1 counts as left, while z = 1 and collinear points do not.
		float cross = (s2.x - s1.x)*(p.z - s1.z) - (s2.z - s1.z)*(p.x - s1.x);
		
		return (cross < 0);
	}

	/// <summary>
	/// The zone's origin, its parent's position, is the third reference point for each side test.
	/// </summary>
	private bool SegmentInFrontOf(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2)
	{
		bool a3 = LeftOf(a1, a2, b1);
		bool b3 = LeftOf(a1, a2, b2);
		bool c3 = LeftOf(a1, a2, _ParentTM.localPosition);
		
		bool a4 = LeftOf(b1, b2, a1);
		bool b4 = LeftOf(b1, b2, a2);
		bool c4 = LeftOf(b1, b2, _ParentTM.localPosition);
		
		// True when b1-b2 sits between the origin and a1-a2: a lies wholly on the far side of line
		// b from the origin, or b wholly on the origin's side of line a. The opposite
		// arrangements, and segments straddling each other's lines, give false.
		bool result = false;

		if (a4 == b4 && b4 != c4)
		{

			result = true;
		}
		else if (a3 == b3 && b3 == c3)
		{

			result = true;
		}
		else if (a3 == b3 && b3 != c3)
		{

			result = false;
		}
		else if (a4 == b4 && b4 == c4)
		{

			result = false;
		}
		else
		{
		}

		
		return result;
	}

	private Vector3[] GenerateCircleVertices()
	{
		Vector3 origin = _ParentTM.localPosition;
		
		// Converts the parent's yaw, clockwise from +Z, to a math angle from +X: yaw 0 gives 90°
		// (facing +Z), yaw 90 gives 0° (facing +X).
		float heroAngle = Mathf.Deg2Rad * (90.0f - _ParentTM.localEulerAngles.y);
		
		float startAngle = heroAngle + HalfPI;
		float angleStep = Mathf.PI * 2 / _Sides;
		
		float radius = _ZoneParams.Radius * _Coef;
		
		Vector3[] vertices = new Vector3[_Sides];
		for (int i = 0; i < _Sides; i++)
		{
			Vector3 dir = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			vertices[i] = origin + radius * dir;
			startAngle += angleStep;
		}
	
	
		return (vertices);
	}

	private Vector3[] GenerateSectorVertices()
	{
		Vector3 origin = _ParentTM.localPosition;
		
		
		float heroAngle = Mathf.Deg2Rad * (90.0f - _ParentTM.localEulerAngles.y);
		
		float radius = _ZoneParams.Radius * _Coef;
		
		float step = 360.0f / _Sides;		
		
		// With 24 sides the step is 15°: a 100° angle gives 6, raised to 7 because 90 < 100, plus
		// 1 closing sample, 8 in all; an exact 90° gives 7.
		int angleSides = (int)(_ZoneParams.Angle / step);
		if ((angleSides * step) < _ZoneParams.Angle)
		{
			angleSides += 1;
		}
		
		angleSides += 1;
		
		//Calculate 'alpha' angle for back segment, using law of cosines:
		//a^2 = b^2 + c^2 - 2*b*c*cos(alpha)  -->   cos(alpha) = (b^2 + c^2 - a^2)/(2*b*c)
		// b = c = radius;
		// alpha = 2*acos((2b^2-a^2)/2b^2) = acos[(2b^2-a^2)/2b^2] = acos(1 - (a^2/2b^2));
		// a = _ZoneParams.BackDistance.
		float backAngle = 360.0f - _ZoneParams.Angle - (360.0f / Mathf.PI) * Mathf.Acos(_ZoneParams.BackDistance / (radius));
		
		// With BackDistance at half the radius, acos(0.5) is π/3 and the subtracted term is 120°,
		// so a 90° front leaves a 150° back arc, giving 10 + 1 = 11 samples.
		int backSides = (int)(backAngle / step);
		if ((backSides * step) < backAngle)
		{
			backSides += 1;
		}
		
		backSides += 1;
		
		int totalsides = angleSides + backSides;
		
		Vector3[] vertices = new Vector3[totalsides];
		int n = 0;
		
		float startAngle = heroAngle - 0.5f * _ZoneParams.Angle * Mathf.Deg2Rad;
		float angleStep = Mathf.Deg2Rad * _ZoneParams.Angle / (angleSides - 1);
		for (int i = 0; i < angleSides; i++)
		{
			Vector3 dir = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			vertices[n] = origin + radius * dir;
			n++;
			startAngle += angleStep;
		}
		
		// The back arc is centered on the opposite direction and drawn at BackDistance instead of
		// the radius.
		startAngle = heroAngle - Mathf.Deg2Rad * (0.5f * backAngle + 180.0f);
		angleStep = Mathf.Deg2Rad * backAngle / (backSides - 1);
		for (int i = 0; i < backSides; i++)
		{
			Vector3 dir = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			vertices[n] = origin + _ZoneParams.BackDistance * dir;
			n++;
			startAngle += angleStep;
		}
		
		return (vertices);
	}

	public void Clear()
	{
		_FogOfWarObjects.Clear ();
	}
	
	public void EnterZoneHandler(Collider other)
	{

		FogOfWarObject fow = other.GetComponent<FogOfWarObject>();
		
		
		// Contains keeps the list free of duplicates, for example when one object has several
		// colliders.
		if (fow != null && other.gameObject.layer != 13 && _FogOfWarObjects.Contains(fow) == false)
		{
			_FogOfWarObjects.Add(fow);
		}
	}

	public void ExitZoneHandler(Collider other)
	{
		FogOfWarObject fow = other.GetComponent<FogOfWarObject>();
		
		//We exclude objects which is on our layer.

		if (fow != null && other.gameObject.layer != 13)
		{
			_FogOfWarObjects.Remove(fow);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (_BorderSegments != null)
		{
			int total = _BorderSegments.Length + _InnerSegements.Count/2;
			float r = 0;
			float rstep = 1.0f/total;


			for (int i = 0; i < _BorderSegments.Length; i++)
			{
				Gizmos.color = new Color(r,0,0);
				r += rstep;
				Vector3 a = _BorderSegments[i];
				Vector3 b = _BorderSegments[(i + 1) % _BorderSegments.Length];
				Gizmos.DrawLine(a,b);

				Gizmos.DrawSphere(a,0.05f);
				Gizmos.DrawSphere(b,0.05f);
			}


			for (int i = 0; i < _InnerSegements.Count; i+=2)
			{
				Gizmos.color = new Color(r,0,0);
				r += rstep;
				Gizmos.DrawLine(_InnerSegements[i],_InnerSegements[i+1]);
				
				Gizmos.DrawSphere(_InnerSegements[i],0.05f);
				Gizmos.DrawSphere(_InnerSegements[i+1],0.05f);
			}

		}

	}
}
