/*
 * Drives an orthographic top-down camera over the map. Awake scales the border into map units,
 * finds the largest orthographic size that fits the bordered map on screen, and derives where the
 * camera center may go. Update changes zoom by smooth stepping, pinch or mouse wheel. LateUpdate
 * places the camera, either following Target or keeping a dragged position, and clamps it in the
 * Default state. ZoomOut and ZoomIn run a short timed transition to and from a wide view centered
 * on the origin, and each move is passed to the fog of war.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera2DNew : BaseCamera2D
{
	public enum ZoomState
	{
		Default,
		In,
		Out,
		Max,
	}
	
	public Vector3 MapSize = new Vector3(25.6f, 0f, 19.2f);
	[HideInInspector]
	public Vector3 Offsets = new Vector3(190f, 0f, 100f);
	[HideInInspector]
	public Vector2 Panel = new Vector2(90f, 45f);
	public Vector3 MapBorder = new Vector3(280f, 0f, 190f);
	
	[HideInInspector]
	public Transform Target;
	
	public float DefaultZoom = 7;
	public float ZoomMax = 9.6f;
	public float ZoomMin = 4f;
	public float DeltaZoom = 0.7f;
	
	public bool MultitouchZoom;
	[HideInInspector]
	public bool ClipSprites;
	
	private float DefaultZoomTime = 0.2f;
	
	private bool _CenterHero = true;
	public FogOfWar FOW;
	
	private SimpleSprite[] _GroundSprites;
	
	private bool _UseMouse;
	
	private Vector3 _Margin;
	private Vector3 _BorderMin;
	private Vector3 _BorderMax;
	
	private Vector3 _ClampMin;
	private Vector3 _ClampMax;
	
	private Camera _Camera;
	[HideInInspector]
	public Vector3 _CameraPos;
	private Vector3 _CameraTargetPos;
	private float _ZoomTimer;
	private ZoomState _ZoomState;
	private float _CurrentZoom;
	private float _TargetZoom;
	private Vector3 _NormalizedCamRect;

	private void Awake()
	{
		MultitouchZoom = false;
		Offsets = Vector3.zero;
		Panel = Vector2.zero;
		
		ClipSprites = false;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			ClipSprites = true;
		}
		
		DeltaZoom = 20f;
		ZoomMax = 9.6f;
		
		DefaultZoom = ZoomMin = 4.5f;
		
		if (Config.CheatsOn)
		{
			ZoomMax = 9.6f;
			DefaultZoom = 4.5f;
			ZoomMin = 4f;
		}
		
		_Camera = GetComponent<Camera>();
		_CameraPos = new Vector3(0, 99f, 0);
		_Camera.transform.localPosition = _CameraPos;

		float screenAspect = (float)Screen.width / (float)Screen.height;
		
		// With the default border of 280 by 190, scaling gives 3.5 by 2.375.
		Offsets *= 0.0125f;
		MapBorder *= 0.0125f;
		
		Vector3 borderSum = MapSize + MapBorder * 2;
		float aspect = borderSum.x / borderSum.z;
		float maxOrtho;
		
		// With the defaults the bordered map is 32.6 by 23.95, an aspect of about 1.36. A 16:9
		// screen is wider, so width limits the size to 32.6 / 1.78 / 2, about 9.17. A 4:3 screen
		// is narrower, so height gives 23.95 / 2, about 11.98.
		if (screenAspect < aspect)
		{
			maxOrtho = borderSum.z / 2;
		}
		else
		{
			maxOrtho = borderSum.x / screenAspect / 2;
		}
		// ZoomMax never exceeds the size that fits, so zooming out cannot show past the border.
		ZoomMax = Mathf.Min(ZoomMax, maxOrtho);
		DefaultZoom = Mathf.Clamp(DefaultZoom, ZoomMin, ZoomMax);
		_TargetZoom = _CurrentZoom = DefaultZoom;
		// The camera starts at this widest size, and Start applies DefaultZoom afterwards.
		_Camera.orthographicSize = maxOrtho;
		FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
		
		// Multiplying by the orthographic size gives the half-width in x and the half-height in z
		// of the visible area.
		_NormalizedCamRect = new Vector3(screenAspect, 0, 1f);
		
		_BorderMin = _CameraPos - borderSum/2 + Offsets;
		_BorderMax = _CameraPos + borderSum/2 + Offsets;
		
		UpdateClamp(maxOrtho);
		
		_UseMouse = Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android;

		GameObject ground = GameObject.Find("WorldGround");
		if (ground != null)
		{
			_GroundSprites = ground.GetComponentsInChildren<SimpleSprite>();
		}
	}
	
	private void OnModeChanged(int value)
	{
		_CenterHero = Config.CameraMode == 0;
	}
	
	public void OnEnable()
	{
		_CenterHero = Config.CameraMode == 0;
		Config.CameraModeChanged += OnModeChanged;
	}
	
	/// <summary>
	/// This pairs with OnEnable so that a disabled camera gets no mode changes and is not
	/// subscribed twice when re-enabled.
	/// </summary>
	public void OnDisable()
	{
		Config.CameraModeChanged -= OnModeChanged;
	}

	public override void SetTarget(Transform tm)
	{
		Target = tm;
		
		// When following, the camera jumps straight to the clamped target instead of gliding there
		// from its old spot.
		if (_CenterHero)
		{
			_CameraPos = Target.localPosition;
			_CameraPos.y = 99f;
			
			_CameraPos.x = Mathf.Clamp(_CameraPos.x, _ClampMin.x, _ClampMax.x);
			_CameraPos.z = Mathf.Clamp(_CameraPos.z, _ClampMin.z, _ClampMax.z);
			
			_Camera.transform.localPosition = _CameraPos;
			FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
		}
	}
	
	/// <summary>
	/// Shrinks the border box by the half-extents of the view so that the screen edges stay inside
	/// it. On 16:9 with the defaults and size 4.5, the half-width is 8, so the center's x range is
	/// -8.3 to 8.3 and its z range is -7.475 to 7.475.
	/// </summary>
	private void UpdateClamp(float size)
	{
		_ClampMin = _BorderMin + _NormalizedCamRect * size;
		_ClampMin.x -= 0.5f * Offsets.x;
		_ClampMin.z += 0.5f * Offsets.z;
		
		_ClampMax = _BorderMax - _NormalizedCamRect * size;
		_ClampMax.x -= 0.5f * Offsets.x;
		_ClampMax.z += 0.5f * Offsets.z/2;
		
		Vector3 offsetScale = (1f - size) * Offsets;
		_ClampMin.x += offsetScale.x;
		_ClampMax.z -= offsetScale.z;
	}

	private void Start()
	{
		// Applies DefaultZoom to the orthographic size, replacing the widest size set in Awake.
		_CurrentZoom = _TargetZoom = DefaultZoom;
		UpdateCamera(0);
	}
	
	public override void NonUIHit(POINTER_INFO info)
	{
		// Dragging pans only when the camera is not following. The pointer's screen delta is
		// turned into a world delta and subtracted, so the map moves with the pointer, and
		// UpdateLate later clamps the result.
		if (!_CenterHero && info.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			_CameraPos = _Camera.transform.localPosition;
			
			_CameraPos -= _Camera.ScreenToWorldPoint(info.inputDelta)
							- _Camera.ScreenToWorldPoint(Vector3.zero);
			_CameraPos.y = 99f;
		}
	}

	private void Update()
	{
		float zoomDiff = _TargetZoom - _CurrentZoom;
		// UpdateCamera runs while a transition is active or the zoom has not yet reached its
		// target.
		if (_ZoomState != ZoomState.Default || zoomDiff != 0)
		{
			UpdateCamera(zoomDiff);
		}
		
		if (MultitouchZoom && Input.touchCount == 2 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
		{
			Vector2 touchDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
			Vector2 oldTouchesDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
			
			float touchDiff = touchDist.magnitude - oldTouchesDist.magnitude;
			
			// The value 2 * size / Screen.height is world units per pixel, and half of that per
			// pixel of finger spread is taken off the target, so spreading the fingers zooms in.
			// The current zoom jumps straight to the target, skipping smoothing.
			float cameraSpeed = 2f * _Camera.orthographicSize / Screen.height;
			
			_TargetZoom -= 0.5f * cameraSpeed * touchDiff;
			_TargetZoom = Mathf.Clamp(_TargetZoom, ZoomMin, ZoomMax);
			
			_CurrentZoom = _TargetZoom;
			UpdateCamera(0);
		}
		
		if (_UseMouse)
		{
			float wheel = -2.5f * Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0)
			{
				_CurrentZoom = _TargetZoom = Mathf.Clamp(_CurrentZoom + wheel, ZoomMin, ZoomMax);
				
				UpdateCamera(0);
				
				// The camera snaps to the target without clamping here, and UpdateLate clamps it
				// later in the same frame when the state is Default.
				if (_CenterHero && Target != null)
				{
					_CameraPos = Target.localPosition;
					_CameraPos.y = 99f;
					_Camera.transform.localPosition = _CameraPos;
					FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
				}
			}
		}
	}
	
	private void UpdateCamera(float diff)
	{
		switch(_ZoomState)
		{
		case ZoomState.Default:
			// Steps toward the target by DeltaZoom per second, clamped between the two values so
			// it never overshoots. At 60 fps with DeltaZoom 20, each step is about 0.33. A zero
			// diff gives a sign of 1 and a single-value range, so the zoom stays put.
			float sign = Mathf.Sign(diff);
			
			float min = sign < 0 ? _TargetZoom : _CurrentZoom;
			float max = sign < 0 ? _CurrentZoom : _TargetZoom;
			
			_CurrentZoom = Mathf.Clamp(_CurrentZoom + sign * DeltaZoom * Time.deltaTime, min, max);
			break;
		// The timer counts down from DefaultZoomTime, so In moves from ZoomMax to DefaultZoom and
		// Out moves from DefaultZoom to ZoomMax.
		case ZoomState.In:
			_CurrentZoom = Mathf.Lerp(DefaultZoom, ZoomMax, _ZoomTimer / DefaultZoomTime);
			break;
		case ZoomState.Out:
			_CurrentZoom = Mathf.Lerp(ZoomMax, DefaultZoom, _ZoomTimer / DefaultZoomTime);
			break;
		case ZoomState.Max:
			_CurrentZoom = ZoomMax;
			break;
		}
		
		float zoom = _CurrentZoom;
		_Camera.orthographicSize = zoom;
		FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
		UpdateClamp(zoom);
	}

	private void LateUpdate()
	{
		UpdateLate();
	}

	private void UpdateLate()
	{
		if (_CenterHero&& Target != null)
		{
			_CameraPos = Target.localPosition;
			_CameraPos.y = 99f;
		}
		
		const float cameraSpeed = 0.06f;
		
		switch(_ZoomState)
		{
		case ZoomState.Default:
			_CameraPos.x = Mathf.Clamp(_CameraPos.x, _ClampMin.x, _ClampMax.x);
			_CameraPos.z = Mathf.Clamp(_CameraPos.z, _ClampMin.z, _ClampMax.z);
			
			if (_CenterHero)
			{
				// Moves 6% of the remaining distance each frame, so the easing depends on the
				// frame rate, and then clamps again.
				_CameraPos = _Camera.transform.localPosition + (_CameraPos - _Camera.transform.localPosition) * cameraSpeed;
				
				_CameraPos.x = Mathf.Clamp(_CameraPos.x, _ClampMin.x, _ClampMax.x);
				_CameraPos.z = Mathf.Clamp(_CameraPos.z, _ClampMin.z, _ClampMax.z);
			}
			break;
		case ZoomState.In:
			// When max zoom is allowed, the destination tracks the target's x and z during the
			// transition while keeping its height.
			if (Config.Data.AllowMaxZoom && Target != null)
			{
				float heightCache = _CameraTargetPos.y;
				_CameraTargetPos = Target.localPosition;
	            _CameraTargetPos.y = heightCache;
			}
			
			// t falls from 1 to 0, so the camera travels from the origin to the target point and
			// arrives as the zoom finishes.
			_CameraPos = Vector3.Lerp(_CameraTargetPos, new Vector3(0, 99f, 0), _ZoomTimer/DefaultZoomTime);
			_ZoomTimer = Mathf.Max(_ZoomTimer - Time.deltaTime, 0);
			
			// At zero the state returns to Default, which gives control back to normal following
			// and clamping.
			if (_ZoomTimer == 0)
			{
				_TargetZoom = DefaultZoom;
				_ZoomState = ZoomState.Default;
			}
			break;
		case ZoomState.Out:
			// Out runs the same timer the other way and ends centered on the origin in the Max
			// state.
			_CameraPos = Vector3.Lerp(new Vector3(0, 99f, 0), _CameraTargetPos, _ZoomTimer/DefaultZoomTime);
			_ZoomTimer = Mathf.Max(_ZoomTimer - Time.deltaTime, 0);
			
			if (_ZoomTimer == 0)
			{
				_TargetZoom = ZoomMax;
				_ZoomState = ZoomState.Max;
			}
			break;
		case ZoomState.Max:
			_CameraPos = new Vector3(0, 99f, 0);
			break;
			
		}
		
		_Camera.transform.localPosition = _CameraPos;
		FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
		
		if (ClipSprites && _GroundSprites != null)
		{
			Vector3 cameraPos = _Camera.transform.localPosition;
			float size = _Camera.orthographicSize;
			
			// These are the half-extents of the visible area on the XZ plane. Three corners of
			// that rectangle go to each ground sprite for clipping.
			Vector3 sizes = new Vector3(size * Screen.width / Screen.height, 0, size);
			
			Vector3 leftBottom = cameraPos + new Vector3(-sizes.x, 0, sizes.z);
			Vector3 rightBottom = cameraPos + new Vector3(sizes.x, 0, sizes.z);
			Vector3 leftTop = cameraPos + new Vector3(-sizes.x, 0, -sizes.z);
			
			Rect3D rect = new Rect3D(leftBottom, rightBottom, leftTop);
			
			for (int i = 0; i < _GroundSprites.Length; ++i)
			{
				_GroundSprites[i].ClippingRect = rect;
			}
		}
	}
	
	/// <summary>
	/// Toggles only from the settled states, so calls made during a transition are ignored.
	/// </summary>
	public override void ChangeZoom()
	{
		switch(_ZoomState)
		{
		case ZoomState.Default:
			ZoomOut();
			break;
		case ZoomState.Max:
			ZoomIn();
			break;
		}
	}
	
	public override void ZoomOut()
	{
		if (_ZoomState == ZoomState.Out || _ZoomState == ZoomState.Max)
		{
			return;
		}
		
		// The start point is captured only when no transition is running, so reversing midway
		// keeps the original spot.
		if (_ZoomTimer == 0)
		{
			_CameraTargetPos = _CameraPos;
		}
		
		CalcZoomTimer();
		_ZoomState = ZoomState.Out;
	}
	
	public override void ZoomIn()
	{
		if (_ZoomState == ZoomState.In || _ZoomState == ZoomState.Default)
		{
			return;
		}
		
		if (Target != null)
		{
			_CameraTargetPos = Target.localPosition;
            _CameraTargetPos.y = 99f;
		}
		
		CalcZoomTimer();
		_ZoomState = ZoomState.In;
	}
	
	private void CalcZoomTimer()
	{
		// Reversing midway replays only the part already covered: if Out has 0.15 s of 0.2 left,
		// ZoomIn gets 0.05 s. Starting from rest gives 0.2, and a zero result, from reversing with
		// the full 0.2 s left, is replaced by the full time.
		_ZoomTimer = DefaultZoomTime - _ZoomTimer;
		
		if (_ZoomTimer == 0)
		{
			_ZoomTimer = DefaultZoomTime;
		}
	}
	
	public override bool CenterHero
	{
		get
		{
			return _CenterHero;
		}
		set
		{
			_CenterHero = value;
		}
	}
}
