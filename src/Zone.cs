/*
 * Builds a flat, vertex-colored mesh on the XZ plane for a circle or for a sector with a short
 * back arc, and, on the server, a trigger collider under the parent object. Awake caches the
 * transforms and creates the mesh, so it must run before any build. Build picks a generator from
 * the zone parameters; each generator here fills the shared _Vertices, _Colors and _Triangles
 * arrays and ends with UpdateMeshDefault, which copies them into the mesh. Radii are the parameter
 * radius times Coef, and a second Build overload draws concentric colored rings from a list of
 * radius rules.
 */
using UnityEngine;
using System.Collections.Generic;

public class Zone: MonoBehaviour
{
	public const float SectorHalfHeight = 0.1f;

	/// <summary>
	/// Chooses the feathered ring over the filled disc for circles; sectors ignore it.
	/// </summary>
	public bool _Line;
	
	protected ZoneParams _ZoneParams;
	
	private MeshRenderer _MeshRenderer;
	private MeshFilter _MeshFiler;
	protected Mesh _Mesh;

	protected Transform _TM;
	protected Transform _ParentTM;
	
	private SphereCollider _SphereCollider;
	protected string _ZoneTriggerName;
	protected ZoneTrigger _ZoneTrigger;

	protected Vector3[] _Vertices;
	protected Color[] _Colors;
	protected int[] _Triangles;
	
	/// <summary>
	/// Cosine and sine per side direction, starting at 90°; filled on the first Build(points) call
	/// using _Sides at that moment, then reused.
	/// </summary>
	private float[] _Cos;
	private float[] _Sin;
	
	public int _Sides = 24;
	public float _LineWidth = 0.05f;
	public float _LineAntialiasing = 0.1f;
	public float AntialiasingWidth = 0.3f;
	public int SectorSides = 12;
	public Color _CenterColor = Color.white;
	public Color _FillColor = Color.white;
	public Color _EmptyColor = new Color(1,1,1,0);
	
	/// <summary>
	/// Multiplies the parameter radius in the shapes drawn here, e.g. radius 4 with Coef 1.5 draws
	/// at 6.
	/// </summary>
	protected float _Coef = 1.0f;

	public Zone()
	{
	}

	protected virtual void Awake()
	{
		_TM = transform;
		_ParentTM = _TM.parent;
		// The trigger made in CreateTrigger gets the same -90° turn, so mesh and collider line up.
		_TM.localRotation = Quaternion.Euler(0,-90,0);
		
		_MeshRenderer = GetComponent<MeshRenderer>();
		_MeshFiler = GetComponent<MeshFilter>();
		_Mesh = new Mesh();
		_Mesh.MarkDynamic();
		_MeshFiler.mesh = _Mesh;
	}

	public ZoneParams ZoneParams
	{
		get{ return _ZoneParams;}
		set{ _ZoneParams = value;}
	}

	public float Coef
	{
		get{ return _Coef;}
		set{ _Coef = value;}
	}
	
	public virtual void EnableVisual(bool enable)
	{
		// Disabling the component also stops its per-frame callbacks, such as a subclass's
		// LateUpdate, not only the drawing.
		enabled = enable;
		_MeshRenderer.enabled = enable;
	}
	
	public Transform ParentTM
	{
		set{_ParentTM = value;}
	}

	public virtual void Build()
	{
		// Nothing is drawn until zone parameters have been assigned.
		if (_ZoneParams == null)
		{
			return;
		}
		switch (_ZoneParams.ZoneType)
		{
		case ZoneType.Circle:
			if (_Line)
			{
				GenerateAntialisedCircle();
			}
			else
			{
				GenerateFilledCircle();
			}
			break;
		case ZoneType.Sector:
			GenerateAntialisedSector();
			break;
		}
	}
	
	public virtual void BuildTrigger()
	{
		// Triggers exist only on the server; clients return here without creating or updating one.
		if (World.IsServer == false)
		{
			return;
		}
	
		if (_ZoneTrigger == null)
		{
			// The first call creates the trigger and returns; later calls only update its size.
			CreateTrigger();
			return;
		}
		
		switch (_ZoneParams.ZoneType)
		{
		case ZoneType.Circle:
			_SphereCollider.radius = _ZoneParams.Radius;
			break;
		case ZoneType.Sector:
			break;
		}
		

		// Scale follows Coef on x and z and is written only when the x scale differs from it.
		if (_ZoneTrigger.transform.localScale.x != _Coef )
		{
			_ZoneTrigger.transform.localScale = new Vector3(_Coef,0,_Coef);
		}
	}

	private void CreateTrigger()
	{

		// The trigger is a separate object parented to the zone's parent, not to the zone, so it
		// stays with the parent even when the zone is detached.
		GameObject go = new GameObject(_ZoneTriggerName);
		go.layer = 1;
		go.transform.parent = _ParentTM;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.Euler(0,-90,0);
		
		_ZoneTrigger = go.AddComponent<ZoneTrigger>();

		switch (_ZoneParams.ZoneType)
		{
		case ZoneType.Circle:
			_SphereCollider = go.AddComponent<SphereCollider>();
			_SphereCollider.isTrigger = true;
			_SphereCollider.radius = _Coef * _ZoneParams.Radius;
			break;
		case ZoneType.Sector:
			MeshCollider _MeshCollider = go.AddComponent<MeshCollider>();
			// A fresh dynamic mesh owned by this collider, filled by BuildMeshCollider.
			_MeshCollider.sharedMesh = new Mesh();
			_MeshCollider.sharedMesh.MarkDynamic();
			_MeshCollider.isTrigger = true;
			BuildMeshCollider(_MeshCollider);
			break;
		}
		
		
		
	}

	private void BuildMeshCollider(MeshCollider collider)
	{
		// Same outline as the drawn sector but sampled with SectorSides: 12 sides give 30° steps,
		// so a 90° angle uses 3 + 1 = 4 front samples.
		float step = 360.0f / SectorSides;
		
		float radius = _Coef * _ZoneParams.Radius;

		int angleSides = (int)(_ZoneParams.Angle / step);
		if ((angleSides * step) < _ZoneParams.Angle)
		{
			angleSides += 1;
		}

		
		angleSides += 1;
		
		float backAngle = 360.0f - _ZoneParams.Angle - (360.0f / Mathf.PI) * Mathf.Acos(_ZoneParams.BackDistance / (radius));
		
		int backSides = (int)(backAngle / step);
		if ((backSides * step) < backAngle)
		{
			backSides += 1;
		}
		
		backSides += 1;
		
		int total = 1 + angleSides + backSides;
		
		Vector3[] vertices = new Vector3[total];
		// The apex sits one unit above the zone centre, so the fan triangles rise from the outline
		// to it instead of lying flat.
		vertices[0] = Vector3.up;
		int n = 1;
		
		float startAngle = - 0.5f * _ZoneParams.Angle * Mathf.Deg2Rad;
		float angleStep = Mathf.Deg2Rad * _ZoneParams.Angle / (angleSides - 1);
		for (int i = 0; i < angleSides; i++)
		{
			Vector3 dir = radius * new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			vertices[n] = dir;
			n++;
			startAngle += angleStep;
		}

		startAngle = - Mathf.Deg2Rad * (0.5f * backAngle + 180.0f);
		angleStep = Mathf.Deg2Rad * backAngle / (backSides - 1);
		for (int i = 0; i < backSides; i++)
		{
			Vector3 dir = _ZoneParams.BackDistance * new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			vertices[n] = dir;
			n++;
			startAngle += angleStep;
		}
	
		//Setup triangles
		int s = angleSides + backSides;
		
		// Fan around the apex: triangle i joins vertices 0, i+2 and i+1, and the last one wraps to
		// vertex 1.
		int[] triangles = new int[3 * s];
		n = 0;
		for (int i = 0; i < s; i++)
		{
			bool notlast = (i != s - 1);
			triangles[n++] = 0;
			triangles[n++] = notlast ? i + 2 : 1;
			triangles[n++] = i + 1;
		}

		Mesh mesh = collider.sharedMesh;
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		// The collider takes its shape when a mesh is assigned, so the filled mesh is assigned anew.
		collider.sharedMesh = null;
		collider.sharedMesh = mesh;
	}
	
	
	private void GenerateAntialisedSector()
	{
		float step = 360.0f / _Sides;
		
		float radius = _Coef * _ZoneParams.Radius;
		
		int angleSides = (int)(_ZoneParams.Angle / step);
		
		if (angleSides * step < _ZoneParams.Angle)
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
		
		int backSides = (int)(backAngle / step);

		if (backSides * step < backAngle)
		{
			backSides += 1;
		}
		
		backSides += 1;
		
		// Layout: vertex 0 is the centre, then an inner fill and an outer empty vertex for each
		// front sample, the same for each back sample, and two closing vertices last; 7 front and
		// 11 back samples give 1 + 14 + 22 + 2 = 39.
		int total = 1 + 2*angleSides + 2*backSides + 2;
		
		_Vertices = new Vector3[total];
		_Colors = new Color[_Vertices.Length];
		
		_Vertices[0] = Vector3.zero;
		_Colors[0] = _CenterColor;
		
		int n = 1;
		
		//Added outer-inner angle vertices.
		float startAngle = - 0.5f * _ZoneParams.Angle * Mathf.Deg2Rad;
		float angleStep = Mathf.Deg2Rad * _ZoneParams.Angle / (angleSides - 1);
		for (int i = 0; i < angleSides; i++)
		{
			Vector3 dir = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			_Colors[n] = _FillColor;
			// The inner vertex carries the fill color and the outer one the empty color, so the
			// color fades across AntialiasingWidth centred on the radius.
			_Vertices[n] = (radius - 0.5f * AntialiasingWidth) * dir;
			n++;
			_Colors[n] = _EmptyColor;
			_Vertices[n] = (radius + 0.5f * AntialiasingWidth) * dir;
			n++;
			startAngle += angleStep;
		}

		//Added outer-inner back area vertices.

		startAngle = - Mathf.Deg2Rad * (0.5f * backAngle + 180.0f);
		angleStep = Mathf.Deg2Rad * backAngle / (backSides - 1);
		for (int i = 0; i < backSides; i++)
		{
			Vector3 dir = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
			_Colors[n] = _FillColor;
			_Vertices[n] = (_ZoneParams.BackDistance - 0.5f * AntialiasingWidth) * dir;
			n++;
			_Colors[n] = _EmptyColor;
			_Vertices[n] = (_ZoneParams.BackDistance + 0.5f * AntialiasingWidth) * dir;
			n++;
			startAngle += angleStep;
		}

		//Added closing vertices.

		float angularWidth = 2 * Mathf.Asin(0.5f * AntialiasingWidth / (radius));
		// angularWidth is the angle whose chord at this radius equals AntialiasingWidth, so each
		// closing vertex sits that far beyond an end of the front arc; radius 5 and width 0.3 give
		// about 0.06 rad.
		startAngle = - 0.5f * _ZoneParams.Angle * Mathf.Deg2Rad - angularWidth;
		Vector3 dir0 = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
		_Colors[total-2] = _EmptyColor;
		_Vertices[total-2] = radius * dir0;
		
		startAngle = 0.5f * _ZoneParams.Angle * Mathf.Deg2Rad + angularWidth;
		dir0 = new Vector3(Mathf.Cos(startAngle), 0, Mathf.Sin(startAngle));
		_Colors[total-1] = _EmptyColor;
		_Vertices[total-1] = radius * dir0;
		
		// Nine indices per step in each arc, plus 24 for the eight triangles that close the two
		// sides where front and back arcs meet.
		_Triangles = new int[9 * (angleSides - 1) + 9 * (backSides - 1) + 24];
		n = 0;
		for (int i = 0; i < angleSides - 1; i++)
		{
			int max = 2 * i;
			
			// Per step: a centre wedge to the inner vertices, then two triangles forming the
			// feathered quad between inner and outer vertices.
			_Triangles[n++] = 0;
			_Triangles[n++] = max + 3;
			_Triangles[n++] = max + 1;
			
			_Triangles[n++] = max + 1;
			_Triangles[n++] = max + 3;
			_Triangles[n++] = max + 4;
			
			_Triangles[n++] = max + 1;
			_Triangles[n++] = max + 4;
			_Triangles[n++] = max + 2;
		}
		
		int index = angleSides*2;
		for (int i = 0; i < backSides - 1; i++)
		{
			int max = index + 2*i;
			
			_Triangles[n++] = 0;
		    _Triangles[n++] = max + 3;
			_Triangles[n++] = max + 1;
			
			_Triangles[n++] = max + 1;
			_Triangles[n++] = max + 3;
		    _Triangles[n++] = max + 4;
			
			_Triangles[n++] = max + 1;
			_Triangles[n++] = max + 4;
			_Triangles[n++] = max + 2;
		}
		
		// Side at the start of the front arc: joins vertex 1, the last back inner and outer
		// vertices and the closing vertex total-2.
		_Triangles[n++] = 0;
	    _Triangles[n++] = 1;
		int last = index + 2*backSides - 1;
		_Triangles[n++] = last;
		_Triangles[n++] = last;
		_Triangles[n++] = 1;
		_Triangles[n++] = last + 1;
		_Triangles[n++] = last + 1;
		_Triangles[n++] = 1;
		_Triangles[n++] = total-2;
		
		_Triangles[n++] = 1;
		_Triangles[n++] = 2;
		_Triangles[n++] = total-2;
		_Triangles[n++] = 0;
		
	    // Side at the end of the front arc: edge is its last inner vertex, last becomes the first
	    // back inner vertex, and both join the closing vertex total-1.
	    int edge = 2*angleSides-1;
		_Triangles[n++] = edge;
		last = 2*angleSides + 1;
		_Triangles[n++] = last;
		_Triangles[n++] = last;
		_Triangles[n++] = last + 1;
		_Triangles[n++] = edge;
		_Triangles[n++] = last + 1;
		_Triangles[n++] = total-1;
		_Triangles[n++] = edge;
		_Triangles[n++] = edge;
		_Triangles[n++] = total-1;
		_Triangles[n++] = edge + 1;

		UpdateMeshDefault();
	}
	
	private void GenerateAntialisedCircle()
	{
		float radius = _Coef * _ZoneParams.Radius;
		
		
		_Vertices = new Vector3[4 * _Sides];
		_Colors = new Color[_Vertices.Length];
		_Triangles = new int[18 * (_Sides)];
		
		float angleStep = 2 * Mathf.PI / _Sides;
		
		// Empty color at r1 and r4, fill at r2 and r3, so a solid band _LineWidth wide inside the
		// radius fades out on both sides; radius 5, width 0.03 and antialiasing 0.02 give 4.96,
		// 4.97, 5 and 5.01.
		float r1 = radius - _LineWidth - 0.5f * _LineAntialiasing;
		float r2 = radius - _LineWidth;
		float r3 = radius;
		float r4 = radius + 0.5f * _LineAntialiasing;
		
		for (int i = 0; i < _Sides; i++)
		{
			float angle = i * angleStep;
			Vector3 dir0 = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
			
			
			int k = 4*i;
			
			//Read this section of code in COUNTER-CLOCKWISE order.
			
			_Vertices[k] = r1 * dir0;
			_Colors[k] = _EmptyColor;
			k++;
			
			_Vertices[k] = r2 * dir0;
			_Colors[k] = _FillColor;
			k++;
			
			_Vertices[k] = r3 * dir0;
			_Colors[k] = _FillColor;
			k++;
			
			_Vertices[k] = r4 * dir0;
			_Colors[k] = _EmptyColor;
		}
		
		int n = 0;
		for (int i = 0; i < _Sides; i++)
		{
			// Each direction makes three quads (six triangles, 18 indices) with the next one; the
			// last direction wraps to indices 0 to 3.
			bool notlast = (i != _Sides - 1);
			
			int max = 4*i;
			//Triangles defined in counter-clockwise order.
			
			_Triangles[n++] = max + 1;
			_Triangles[n++] = max + 0;
			_Triangles[n++] = notlast ? max + 4 : 0; //Here convert index to previously 'hidden' indices.
			_Triangles[n++] = notlast ? max + 5 : 1; //Here convert index to previously 'hidden' indices.				
			_Triangles[n++] = max + 1;
			_Triangles[n++] = notlast ? max + 4 : 0; //Here convert index to previously 'hidden' indices.
			
			_Triangles[n++] = max + 2;
			_Triangles[n++] = max + 1;
			_Triangles[n++] = notlast ? max + 5 : 1; //Here convert index to previously 'hidden' indices.
			_Triangles[n++] = notlast ? max + 6 : 2; //Here convert index to previously 'hidden' indices.
			_Triangles[n++] = max + 2;
			_Triangles[n++] = notlast ? max + 5 : 1; //Here convert index to previously 'hidden' indices.
			
			_Triangles[n++] = max + 3;
			_Triangles[n++] = max + 2;
			_Triangles[n++] = notlast ? max + 6 : 2; //Here convert index to previously 'hidden' indices.
			_Triangles[n++] = notlast ? max + 7 : 3; //Here convert index to previously 'hidden' indices.
			_Triangles[n++] = max + 3;
			_Triangles[n++] = notlast ? max + 6 : 2; //Here convert index to previously 'hidden' indices.
		}

		
		
		UpdateMeshDefault();
	}
	
	private void GenerateFilledCircle()
	{
		float radius = _Coef * _ZoneParams.Radius;
		
		
		_Vertices = new Vector3[2 * _Sides + 1];
		_Colors = new Color[_Vertices.Length];
		_Triangles = new int[9*(_Sides)];
			
		_Vertices[0] = Vector3.zero;
		_Colors[0] = _CenterColor;
		
		float angleStep = 2 * Mathf.PI / _Sides;
		
		for (int i = 0; i < _Sides; i++)
		{
			// Starts at 90°, and each direction adds an inner fill and an outer empty vertex after
			// the centre vertex 0.
			float angle = Mathf.PI/2 + i*angleStep;
			Vector3 dir = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
			int n = 2*i + 1;
			
			_Vertices[n] = (radius - 0.5f * AntialiasingWidth) * dir;
			_Vertices[n+1] = (radius + 0.5f * AntialiasingWidth) * dir;
			
			_Colors[n] = _FillColor;
			_Colors[n+1] = _EmptyColor;
		}
		
		
		
		for (int i = 0; i < _Sides; i++)
		{
			bool notlast = (i != _Sides - 1);
			
			// Nine indices per side: a centre wedge and two triangles for the feathered strip; the
			// last side wraps to vertices 1 and 2.
			int n = 9*i;
			int index = 2*i;
			
			_Triangles[n] = 0;
			_Triangles[n+1] = notlast ?  index + 3 : 1;
			_Triangles[n+2] = index + 1;
			
			_Triangles[n+3] = index + 1;
			_Triangles[n+4] = notlast ?  index + 3 : 1;
			_Triangles[n+5] = notlast ? index + 4 : 2;
			
			_Triangles[n+6] = index + 1;
			_Triangles[n+7] = notlast ?  index + 4 : 2;
			_Triangles[n+8] = index + 2;
		}
		
		UpdateMeshDefault();
	}
	
	protected void UpdateMeshDefault()
	{
		// Clearing first drops the old triangles, so arrays of a different length can be assigned
		// without old indices referring past their end.
		_Mesh.Clear();
		_Mesh.vertices = _Vertices;
		_Mesh.colors = _Colors;
		_Mesh.triangles = _Triangles;
	}
	
	public ZoneTrigger ZoneTrigger
	{
		get{return _ZoneTrigger;}
	}
	
	public void Show()
	{
		// Show and Hide toggle the renderer only, unlike EnableVisual, which also disables the
		// component.
		renderer.enabled = true;
	}
	
	public void Hide()
	{
		renderer.enabled = false;
	}



	public void Build(List<RadiusColor> points)
	{

		if (_ZoneParams == null)
		{
			return;
		}

		if (_Cos == null)
		{
			SetupCosSinTables();
		}

		float radius = _ZoneParams.Radius * _Coef;
		int count = points.Count;

		int verticesTotal = 0;
		int trianglesTotal = 0;
		// Needs at least one entry. When the first ring has zero radius, the arrays are sized for
		// one more vertex and _Sides more triangles.
		if (points[0].GetRadius(radius) == 0)
		{
			verticesTotal = count * _Sides + 1;
			trianglesTotal = 3 * (2 * (count - 1) * _Sides + _Sides);
		}
		else
		{
			verticesTotal = count * _Sides;
			trianglesTotal = 6 * (count - 1) * _Sides;
		}

		_Vertices = new Vector3[verticesTotal];
		_Triangles = new int[trianglesTotal];
		_Colors = new Color[_Vertices.Length];





		float[] radii = new float[count];
		for (int i = 0; i < count; i++)
		{
			radii[i] = points[i].GetRadius(radius);
		}

		int n = 0;
		// Vertices are grouped by direction: ring i in direction j sits at j*count + i, so 3 rings
		// over 4 directions give 12 vertices.
		for (int j = 0 ; j < _Sides ; j++)
		{

			Vector3 dir = new Vector3(_Cos[j], 0, _Sin[j]);
			for (int i = 0 ; i < count ; i++)
			{
				_Vertices[n] = radii[i] * dir;
				_Colors[n] = points[i].Color;
				n++;
			}
		}

		verticesTotal = 0;
		trianglesTotal = 0;
		for (int j = 0; j < _Sides; j++)
		{
			bool notlast = (j != _Sides - 1);
			for (int i = 0; i < count - 1; i++)
			{
				int index = verticesTotal + i;
				_Triangles[trianglesTotal] = index;
				// Each pair of neighbouring rings forms a quad with the next direction; for the
				// last direction the indices wrap to i and i+1 of direction 0.
				_Triangles[trianglesTotal + 1] = notlast ? index + count : i;
				_Triangles[trianglesTotal + 2] = index + 1;
				
				_Triangles[trianglesTotal + 3] = index + 1;
				_Triangles[trianglesTotal + 4] = notlast ? index + count : i;
				_Triangles[trianglesTotal + 5] = notlast ? index + count + 1 : i + 1;

				trianglesTotal += 6;
			}

			verticesTotal += count;
		}

		UpdateMeshDefault();
	}

	private void SetupCosSinTables()
	{
		float angleStep = 2 * Mathf.PI / _Sides;
		
		_Cos = new float[_Sides];
		_Sin = new float[_Sides];
		
		for (int i = 0; i < _Sides; i++)
		{
			float angle = Mathf.PI/2 + i*angleStep;

			_Cos[i] = Mathf.Cos(angle);
			_Sin[i] = Mathf.Sin(angle);
		}
	}

	/// <summary>
	/// A ring rule: radius is A times the zone radius plus B, with one color; A = 1 and B = -0.2 on
	/// radius 5 give 4.8.
	/// </summary>
	public struct RadiusColor
	{
		public float A;
		public float B;
		public Color Color;
		
		public RadiusColor(float a, float b, Color color)
		{
			A = a;
			B = b;
			Color = color;
		}

		public float GetRadius(float r)
		{
			return A * r + B;
		}


	}
}
