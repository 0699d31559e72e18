/*
 * Computes a 2D visibility polygon around a viewer from line segments on the x-z plane, using an
 * angular sweep. Callers run Create once, then Clear, then AddSegment for each blocker, then Run
 * from the viewer's position. Run shifts every endpoint so the viewer is the origin, sorts the
 * endpoints by angle and sweeps twice, keeping the open segments ordered nearest first. Whenever
 * the nearest segment changes, the second pass records where the rays bounding that span hit it.
 * The result is the viewer followed by those point pairs, back in world coordinates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VisibilityAlgorithm
{
	private const float PI2 = 2 * Mathf.PI;


	private struct Point
	{
		public float x;
		public float y;
		public Point(float xCoord, float yCoord){x = xCoord; y = yCoord;}
		public static Point zero = new Point(0, 0);
	}

	private class Segment
	{
		public EndPoint p1;
		public EndPoint p2;
		/// <summary>
		/// Squared distance of the segment midpoint from the viewer, set in Preprocess.
		/// </summary>
		public float d;
		public Segment(){}
		public override string ToString(){return p1.ToString() + ", " + p2.ToString();}
	}

	private class EndPoint
	{
		public float x;
		public float y;
		/// <summary>
		/// True for the endpoint at which the sweep, moving by increasing angle, first meets the
		/// segment.
		/// </summary>
		public bool begin;
		public Segment segment;
		public float angle;
		public EndPoint (float xCoord, float yCoord){x = xCoord; y = yCoord; begin = false; segment = null; angle = 0;}
		public EndPoint (float xCoord, float yCoord, Segment seg){x = xCoord; y = yCoord; begin = false; segment = seg; angle = 0;}
		public override string ToString(){return "(" + x.ToString("f2") + ", " + y.ToString("f2") + ")";}
	}

	private List<Segment>	_Segments;
	private List<EndPoint>	_Endpoints;
	private Point 			_Center;
	/// <summary>
	/// Segments crossing the current sweep ray, kept nearest first.
	/// </summary>
	private List<Segment>	_Open;
	private List<Point>		_Output;

	private VisibilityAlgorithm()
	{
		_Segments = new List<Segment>();
		_Endpoints = new List<EndPoint>();
		_Center = new Point();
		_Open = new List<Segment>();
		_Output = new List<Point>();
	}

	static VisibilityAlgorithm _Instance;

	public static VisibilityAlgorithm Instance {get {return _Instance;}}

	public static void Create()
	{
		if(_Instance == null)
			_Instance = new VisibilityAlgorithm();
	}

	public void Clear()
	{
		_Segments.Clear();
		_Endpoints.Clear();
		_Output.Clear();
		_Open.Clear();
	}

	public void AddSegment(Vector3 v1, Vector3 v2)
	{
		Segment segment = new Segment();
		EndPoint endPoint1 = new EndPoint(v1.x, v1.z, segment);
		EndPoint endPoint2 = new EndPoint(v2.x, v2.z, segment);
		segment.p1 = endPoint1;
		segment.p2 = endPoint2;
		_Segments.Add(segment);
		_Endpoints.Add(endPoint1);
		_Endpoints.Add(endPoint2);
	}

	public Vector3[] Run(float x, float y)
	{
		_Center.x = x;
		_Center.y = y;
		Preprocess();
		Sweep();
		// Slot 0 is the viewer and each later pair bounds one span, so entries 1..2k fan k
		// triangles from slot 0. The y argument is the world z coordinate.
		Vector3[] result = new Vector3[_Output.Count+1];
		result[0] = new Vector3(_Center.x, 0, _Center.y);
		for(int i=0; i < _Output.Count; i++)
			result[i+1] = new Vector3(_Output[i].x + _Center.x, 0, _Output[i].y + _Center.y);
		return result;
	}

	public void Preprocess()
	{
		for (int i=0; i < _Endpoints.Count; i++)
		{
			// Endpoints are shifted in place, so running again on the same segments would shift
			// them twice; Clear and re-add before each Run.
			_Endpoints[i].x -= _Center.x;
			_Endpoints[i].y -= _Center.y;
		}

		for (int i = 0; i < _Segments.Count; i++)
		{
			Segment segment = _Segments[i];
			float dx = 0.5f * (segment.p1.x + segment.p2.x);
			float dy = 0.5f * (segment.p1.y + segment.p2.y);
			segment.d = dx*dx + dy*dy;
			segment.p1.angle = Mathf.Atan2(segment.p1.y, segment.p1.x);
			segment.p2.angle = Mathf.Atan2(segment.p2.y, segment.p2.x);
			// Wraps the difference into (-pi, pi] so segments crossing the ±pi direction get the
			// correct begin end. For example, angles 3.0 and -3.0 give -6.0, which wraps to about
			// 0.28, so p1 begins.
			float dAngle = segment.p2.angle - segment.p1.angle;
			if(dAngle <= -Mathf.PI)
				dAngle += PI2;
			if(dAngle > Mathf.PI)
				dAngle -= PI2;
			segment.p1.begin = (dAngle > 0);
			segment.p2.begin = !segment.p1.begin;
		}
	}

	private int Compare(EndPoint a, EndPoint b)
	{
		// Orders by angle; at equal angles begin endpoints come first, so at a shared vertex the
		// next segment opens before the previous one closes.
		if(a.angle > b.angle)
			return 1;
		if(a.angle < b.angle)
			return -1;
		if(!a.begin && b.begin)
			return 1;
		if(a.begin && !b.begin)
			return -1;
		return 0;
	}

	private bool LeftOf(Segment s, Point p)
	{
		// Sign of the cross product of the segment direction with the point's offset from p1. For
		// example, segment (0,0)->(1,0) and point (0,-1) give -1, so the result is true.
		float cross = (s.p2.x - s.p1.x) * (p.y - s.p1.y) - (s.p2.y - s.p1.y) * (p.x - s.p1.x);
		return cross < 0;
	}

	private bool LeftOf(Segment s, EndPoint p)
	{
		float cross = (s.p2.x - s.p1.x) * (p.y - s.p1.y) - (s.p2.y - s.p1.y) * (p.x - s.p1.x);
		return cross < 0;
	}

	private Point Interpolate(EndPoint p, EndPoint q, float f)
	{
		// f = 0 gives p and f = 1 gives q, so 0.01 lands one percent of the way from p.
		return new Point(p.x * (1 - f) + q.x * f, p.y * (1 - f) + q.y * f);
	}

	private bool	CheckIntersection(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out float t, out float s)
	{
		float x1 = p2.x - p1.x;
		float y1 = p2.z - p1.z;

		float x2 = p4.x - p3.x;
		float y2 = p4.z - p3.z;

		// s and t are the crossing's parameters along p3->p4 and p1->p2. Only crossings strictly
		// inside both, at least 0.001 from the ends, count. Parallel lines give a zero
		// denominator, and the resulting infinity or NaN fails the test.
		s = (-y1 * (p1.x - p3.x) + x1 * (p1.z - p3.z)) / (-x2 * y1 + x1 * y2);
		t = (x2 * (p1.z - p3.z) - y2 * (p1.x - p3.x)) / (-x2 * y1 + x1 * y2);

		if(s>0.001f && s<0.999f && t>0.001f && t<0.999f)
			return true;

		return false;
	}

	private bool SegmentInFrontOf(Segment a, Segment b)
	{
		// Points just inside each end, so an end shared with or lying on the other line decides nothing.
		bool a1 = LeftOf(a, Interpolate(b.p1, b.p2, 0.01f));
		bool a2 = LeftOf(a, Interpolate(b.p2, b.p1, 0.01f));
		bool a3 = LeftOf(a, Point.zero);
		bool b1 = LeftOf(b, Interpolate(a.p1, a.p2, 0.01f));
		bool b2 = LeftOf(b, Interpolate(a.p2, a.p1, 0.01f));
		bool b3 = LeftOf(b, Point.zero);

		bool inFrontOf = false;
		if(b1 == b2 && b2 != b3) 
			inFrontOf = true;
		else if(a1 == a2 && a2 == a3)
			inFrontOf = true;
		else if(a1 == a2 && a2 != a3)
			inFrontOf = false;
		else if(b1 == b2 && b2 == b3)
			inFrontOf = false;
		else
		{
		}

		return inFrontOf;
	}
	
	private void Sweep()
	{
		int i = 0;

		// Endpoints are visited by increasing angle from -pi.
		_Endpoints.Sort(delegate(EndPoint ep1, EndPoint ep2)
		{
			return Compare(ep1, ep2);
		});

		_Open.Clear();
		float beginAngle = -Mathf.PI;
		// The first pass only builds the open set for segments crossing the start angle; the
		// second pass emits spans around the full circle from that state.
		for(int pass = 0; pass < 2; pass++)
		{
			for(int e = 0; e < _Endpoints.Count; e++)
			{
				EndPoint endPoint = _Endpoints[e];
				Segment segFirst = (_Open.Count == 0) ? null : _Open[0];
				if(endPoint.begin)
				{
					i = 0;
					Segment segIt = (_Open.Count == 0) ? null : _Open[0];
					// Passes the open segments nearer than the new one; past them all it is appended.
					while((i < _Open.Count) &&
						  (SegmentInFrontOf(endPoint.segment, segIt))
						 )
					{
						i++;
						segIt = (i == _Open.Count) ? null : _Open[i];
					}

					if(i == _Open.Count)
						_Open.Add(endPoint.segment);
					else
						_Open.Insert(i, endPoint.segment);
				}
				else
					_Open.Remove(endPoint.segment);

				Segment segNext = (_Open.Count == 0) ? null : _Open[0];
				if(segFirst != segNext)
				{
					// Closes the span since beginAngle on the previously nearest segment. A null
					// segFirst means open space, which AddTriangle skips.
					if(pass == 1)
						AddTriangle(beginAngle, endPoint.angle, segFirst);
					beginAngle = endPoint.angle;
				}
			}
		}
	}

	Point LineIntersection(Point p1, Point p2, Point p3, Point p4)
	{
		// Intersects the infinite lines p1-p2 and p3-p4 at parameter u along p1->p2. For example,
		// p1=(-1,1), p2=(1,1), p3=origin and p4=(0,1) give u=0.5 and the point (0,1).
		float px1 = (p4.x - p3.x) * (p1.y - p3.y) - (p4.y - p3.y) * (p1.x - p3.x);
		float px2 = (p4.y - p3.y) * (p2.x - p1.x) - (p4.x - p3.x) * (p2.y - p1.y);
		float u = px1 / px2;
		return new Point(p1.x + u * (p2.x - p1.x), p1.y + u * (p2.y - p1.y));
	}


	void AddTriangle(float angle1, float angle2, Segment segment)
	{
		// Calculate points for triangle:
		Point p = new Point();
		// p stays at the origin, which is the viewer after Preprocess, so dir serves as a second
		// point on the ray at angle1.
		Point dir = new Point(Mathf.Cos(angle1), Mathf.Sin(angle1));
		Point segBegin = new Point();
		Point segEnd = new Point();
		if(segment == null)
			return;
		segBegin.x = segment.p1.x;
		segBegin.y = segment.p1.y;
		segEnd.x = segment.p2.x;
		segEnd.y = segment.p2.y;
		Point p1 = LineIntersection(segBegin, segEnd, p, dir);
		dir.x = Mathf.Cos(angle2);
		dir.y = Mathf.Sin(angle2);
		Point p2 = LineIntersection(segBegin, segEnd, p, dir);
		// The points stay viewer-relative; Run shifts them back to world space.
		_Output.Add(p1);
		_Output.Add(p2);
	}

}
