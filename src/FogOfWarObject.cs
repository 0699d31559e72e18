/*
 * Describes an obstacle's footprint for fog-of-war line of sight. Awake takes the team from a
 * parent Entity, or uses Neutral if there is none, and classifies the collider. Capsules and
 * spheres keep a world radius, while boxes store their four corners in world space on the local
 * y=0 plane. For a viewer at pos, GetGeometry appends the edges that block sight as point pairs
 * and returns a count. These are the two tangent points on a round collider, or each box edge
 * facing the viewer.
 */
using UnityEngine;
using System.Collections.Generic;

public class FogOfWarObject : MonoBehaviour
{
	List<Vector3> _Segments;
	ColliderType _ColliderType;
	float _Radius;
	Transform _TM;
	TeamType _Team;

	void Awake()
	{
		_TM = transform;
		_Team = TeamType.Neutral;
		if(transform.parent != null) {
			Entity entity = _TM.parent.GetComponent<Entity>();
			if(entity != null)
				_Team = entity.Team;
		}

		_Segments = new List<Vector3>();
		if(collider is CapsuleCollider) {
			_ColliderType = ColliderType.Capsule;
			CapsuleCollider c = (CapsuleCollider)collider;
		  	// Only the x axis of the world scale scales the radius.
		  	_Radius = c.radius * _TM.lossyScale.x;
		}
		else if(collider is SphereCollider) {
			_ColliderType = ColliderType.Sphere;
			SphereCollider sc = (SphereCollider)collider;
			_Radius = sc.radius * _TM.lossyScale.x;
		}
		else if(collider is BoxCollider) {
			_ColliderType = ColliderType.Box;
			BoxCollider bc = (BoxCollider)collider;
			// Starts at the (+x, +z) half-extent and flips z, x, then z, giving the corners in
			// order around the rectangle. For example, a 2x4 box yields (1,0,2), (1,0,-2),
			// (-1,0,-2) and (-1,0,2).
			Vector3 point = 0.5f * bc.size;
			point.y = 0;
			AddSegmentPoint(point);
			point.z = -point.z;
			AddSegmentPoint(point);
			point.x = -point.x;
			AddSegmentPoint(point);
			point.z = -point.z;
			AddSegmentPoint(point);
		}
	}

	void AddSegmentPoint(Vector3 pt)
	{
		// Corners are converted to world space once, at Awake time.
		Vector3 pos = transform.TransformPoint(pt);
		_Segments.Add(pos);
	}

	public TeamType Team {get {return _Team;}}
	
	enum ColliderType
	{
		Capsule,
		Sphere,
		Box,
		Polygon
	};

	public int GetGeometry(Vector3 pos, List<Vector3> segments)
	{
		int count = 0;
		switch(_ColliderType)
		{
		case ColliderType.Capsule:
		case ColliderType.Sphere:
			Vector3 centerPoint = _TM.position;
			float p1x, p1z, p2x, p2z;
			if(MathUtils.PointCircleTangentPoints(centerPoint.x, centerPoint.z, _Radius, pos.x, pos.z, out p1x, out p1z, out p2x, out p2z) == 2) {
				Vector3 v1 = new Vector3(p1x, 0, p1z);
				Vector3 v2 = new Vector3(p2x, 0, p2z);
				segments.Add(v1);
				segments.Add(v2);
			}
			// Round colliders report 1 even when fewer than two tangent points were found and
			// nothing was added.
			return 1;
		case ColliderType.Box:
			for(int j=0, n = _Segments.Count; j < n; j++)
			{
				Vector3 pt1 = _Segments[j];
				Vector3 pt2 = _Segments[(j+1) % n];
				// The sign says which side of the edge pos lies on. Only edges with pos on the
				// positive side are added, taken in corner order with wraparound.
				float ad = AngleDir(pt1, pt2, pos, Vector3.up);
				if(ad > 0) {
					segments.Add(pt1);
					segments.Add(pt2);
					count++;
				}
			}
			return count;
		}
		return count;
	}

	float AngleDir(Vector3 pt1, Vector3 pt2, Vector3 center, Vector3 up)
	{
		// Returns the up component of (pt1 - pt2) x (center - pt1). It is positive on one side of
		// the edge, negative on the other and zero when collinear.
		Vector3 u = pt1 - pt2;
		Vector3 p = center - pt1;
		Vector3 cross = Vector3.Cross(u, p);
		float dot = Vector3.Dot(cross, up);
		return dot;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
	}

}
