using UnityEngine;

/// <summary>
/// Orthographic top-down camera that follows or is dragged across the map, stays inside the map
/// edges, zooms and passes its view to the fog of war.
/// </summary>
[RequireComponent(typeof(Camera))]
public class GameCamera2D : BaseCamera2D
{
    #region Public Fields

    public const float DeltaZoom = 0.7f;

    public Transform Target;
    public FogOfWar FOW;

    [HideInInspector]
    public Vector3 MapSize = new Vector3(25.6f, 0, 19.2f); // dimensions of the 30x24 ground tile map, in terms of 64x64 tiles
    [HideInInspector]
    public Vector3 Offsets = new Vector3(190, 0, 100);
    [HideInInspector]
    public Vector2 Panel = new Vector2(90, 45);

    [HideInInspector]
    public Vector3 _CameraPos;

    #endregion

    #region Private Fields

    /// <summary>
    /// Zoom levels are stored as divisors: the orthographic size is the base size times 1 over the
    /// level, so 2.5 gives the closest view at 0.4 times base.
    /// </summary>
    private float[] _AvailableZooms = new float[] { 1.0f, 1.5f, 2.0f, 2.5f };
    private float _CurrentZoom;
    private float _TargetZoom;
    private int _ZoomIndex;

    private bool _UseMouse;

    private float _OrthographicSize;
    private Vector3 _Margin;
    private Vector3 _BorderMin;
    private Vector3 _BorderMax;
    private Vector3 _ClampMin;
    private Vector3 _ClampMax;
    private Vector3 _NormalizedCamRect;

    private bool _CenterHero = true;

    private Camera _Camera;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        // no offsets
        Offsets = Vector3.zero;
        Panel = Vector3.zero;
        // start zoomed out
        _CurrentZoom = 1.0f;
        // This value is overwritten in Start with the zoom index 2 level.
        _TargetZoom = _CurrentZoom;

        _Camera = this.GetComponent<Camera>();

        // The camera sits high on y and looks down, so only x and z are clamped and moved; every
        // path that sets the position resets y to 99.
        _CameraPos = new Vector3(0f, 99f, 0f);

        _Camera.transform.localPosition = _CameraPos;
        // calculate screen aspect (width/height) for various calculations

        float screenAspect = Screen.width / ((float)Screen.height);

        Offsets *= 0.0125f; // Don't know why I need this coefficient ;)

        // set up the size of the visible area bounded by the camera, including offsets for menus
        Vector3 size = MapSize + Offsets;

        float mapAspect = size.x / size.z; // aspect ratio of our desired size
                                           // the way we handle this is to first calculate what the orthographic size
        // of our camera would be if we allow it to scale itself naturally based on the
        // aspect ratio of our main visible region. this will (naturally) be one of two
        // conditions:
        // (1) our bounds are too narrow/tall for our aspect ratio, so we have to use the
        // height of the region to calculate the desired orthographic size
        // (2) our bounds are too short/wide, so we have to use the width to calculate the
        // orthographic size
        // we then see if the camera's current aspect is the same as our desired aspect; if so,
        // we're done (just use the calculated size). if the camera's aspect is narrower, the
        // camera is going to be bound by the width of size, so we need to use that to calculate
        // the orthographic size
        float orthoSize;
        // When the screen is narrower than the map, the height fits the map; otherwise the width
        // decides it. For a 16:9 screen and a 25.6 by 19.2 map, the screen is wider, so the size
        // is 25.6 / 1.78 / 2, about 7.2.
        if (screenAspect < mapAspect)
        {
            orthoSize = size.z / 2;
        }
        else
        {
            orthoSize = size.x / screenAspect / 2;
        }

        Debug.Log("OrthographicSize: " + orthoSize);
        _Camera.orthographicSize = orthoSize;

        FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
        _OrthographicSize = orthoSize;

        // Width and height of the view for an orthographic size of 1, used to shrink the map
        // bounds by the visible half extents.
        _NormalizedCamRect = new Vector3(screenAspect, 0, 1);

        // now we store off the bounds of the world-space that the camera can see, then
        // use that and the orthographic size to set up the bounds of how far we can scroll.
        _BorderMin = _CameraPos - size / 2;
        _BorderMax = _CameraPos + size / 2;

        UpdateClamp(orthoSize);

        // Mouse-wheel zoom is used only off Android and iPhone builds.
        _UseMouse = Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;
    }

    private void OnModeChanged(int value)
    {
        this._CenterHero = (Config.CameraMode == 0);
    }

    public void OnEnable()
    {
        this._CenterHero = (Config.CameraMode == 0);
        Config.CameraModeChanged += OnModeChanged;
    }

    public void OnDisable()
    {
        Config.CameraModeChanged -= OnModeChanged;
    }

    public override void SetTarget(Transform tm)
    {
        this.Target = tm;

        if (this._CenterHero)
        {
            SetCamPos(true);
        }
    }

    private void UpdateClamp(float size)
    {
        // construct the camera extents
        _ClampMin = _BorderMin + _NormalizedCamRect * size;
        // correct for offsets on either side
        _ClampMin.x -= Offsets.x / 2;
        _ClampMin.z += Offsets.z / 2; // the reverse is correct for max as we need to get less of the max coordinate
        _ClampMax = _BorderMax - _NormalizedCamRect * size;
        // correct for offsets on either side
        _ClampMax.x -= Offsets.x / 2;
        _ClampMax.z += Offsets.z / 2; // the reverse is correct for max as we need to get less of the max coordinate
    }

    private void Start()
    {
        // The starting index 2 gives zoom 1 / 2.0 = 0.5, half the base orthographic size.
        _ZoomIndex = 2;

        _CurrentZoom = _TargetZoom = 1 / _AvailableZooms[_ZoomIndex];
        this.UpdateCamera(0);
    }

    public override void NonUIHit(POINTER_INFO info)
    {
        if (!_CenterHero)
        {
            if (info.evt == POINTER_INFO.INPUT_EVENT.DRAG)
            {
                // we just want to move the view in the direction specified
                _CameraPos = _Camera.transform.localPosition;
                // The drag delta is turned into world units by taking the difference of two
                // projected points, and the camera moves the opposite way so the map follows the
                // pointer.
                _CameraPos -= (_Camera.ScreenToWorldPoint(info.inputDelta) - _Camera.ScreenToWorldPoint(Vector3.zero));
                _CameraPos.y = 99f;
            }
        }
    }

    private void Update()
    {
        // While the target and current zoom differ, the current zoom moves toward the target by
        // DeltaZoom per second.
        if (_TargetZoom - _CurrentZoom != 0.0f)
        {
            this.UpdateCamera(_TargetZoom - _CurrentZoom);
        }

        if (Input.touchCount == 2 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
        {
            // Pinch to zoom / scale
            Vector2 t1p1 = Input.GetTouch(0).position - Input.GetTouch(1).position; // get the vector representing the first pair of touches
            Vector2 t2p1 = 		(Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - 
								(Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition); // get the vector representing the second pair of touches
            float t1t2M = t1p1.magnitude - t2p1.magnitude; // find the difference in the lengths of the two vectors (which represents the distance traveled between two touch points)

            // pixel factor to translate the move above to usable zoom magnitudes
            float pixelScaleFactor = 2 * _Camera.orthographicSize / Screen.height; // finds ratio of current world height vs pixel height
            _TargetZoom -= 0.5f * pixelScaleFactor * t1t2M; // scale down the magnitude of zoom relative to the camera and device 
            // clamp to between the min/max zoom values
            float maxZoom = 1 / _AvailableZooms[0];
            float minZoom = 1 / _AvailableZooms[_AvailableZooms.Length - 1];
            _TargetZoom = Mathf.Clamp(_TargetZoom, minZoom, maxZoom);

            // Pinch zoom is applied at once rather than eased.
            _CurrentZoom = _TargetZoom;
            this.UpdateCamera(0);
        }

        if (this._UseMouse)
        {
            // The wheel axis is negated so that scrolling up lowers the value and zooms in.
            float scroll = -0.25f * Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0f)
            {
                _CurrentZoom = _TargetZoom = Mathf.Clamp(_CurrentZoom + scroll, 1 / _AvailableZooms[_AvailableZooms.Length - 1], 1 / _AvailableZooms[0]);
                this.UpdateCamera(0);

                if (this._CenterHero && this.Target != null)
                {
                    _CameraPos = this.Target.localPosition;
                    _CameraPos.y = 99f;
                    _Camera.transform.localPosition = _CameraPos;
                    FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
                }
            }
        }
    }

    private void UpdateCamera(float diff)
    {
        float sign = Mathf.Sign(diff);
        // The step is clamped between current and target so it never goes past the target; with a
        // diff of 0 it only refreshes the size and clamp.
        float minValue = (sign >= 0) ? _CurrentZoom : _TargetZoom;
        float maxValue = (sign >= 0) ? _TargetZoom : _CurrentZoom;
        _CurrentZoom = Mathf.Clamp(_CurrentZoom + sign * DeltaZoom * Time.deltaTime, minValue, maxValue);

        float size = _OrthographicSize * _CurrentZoom;
        _Camera.orthographicSize = size;

        FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);

        this.UpdateClamp(size);

        // At zoom 1 there is no correction; at smaller zoom the clamp bounds are moved by part of
        // the offsets.
        Vector3 correction = (1f - _CurrentZoom) * Offsets;
        
        this._ClampMin.x += correction.x;
        this._ClampMax.z -= correction.z;
    }

    private void LateUpdate()
    {
        SetCamPos();
    }

    private void SetCamPos(bool instant = false)
    {
        if (this._CenterHero && this.Target != null)
        {
            _CameraPos = this.Target.localPosition;
            _CameraPos.y = 99f;
        }

        _CameraPos.x = Mathf.Clamp(_CameraPos.x, this._ClampMin.x, this._ClampMax.x);
        _CameraPos.z = Mathf.Clamp(_CameraPos.z, this._ClampMin.z, this._ClampMax.z);

        if (!instant)
        {
            // With follow on, each frame the camera moves 6 percent of the way to the hero, so the
            // motion slows as it gets close.
            float accuracy = 0.06f;
            if (_CenterHero)
            {
                // the only thing that needs to be smoothly lerped is the translational component
                _CameraPos = _Camera.transform.localPosition + (_CameraPos - _Camera.transform.localPosition) * accuracy;

                // The clamp runs again because the eased point starts at the old position, which
                // may now be out of bounds after a zoom.
                _CameraPos.x = Mathf.Clamp(_CameraPos.x, this._ClampMin.x, this._ClampMax.x);
                _CameraPos.z = Mathf.Clamp(_CameraPos.z, this._ClampMin.z, this._ClampMax.z);
            }
        }

        _Camera.transform.localPosition = _CameraPos;
        FOW.UpdateParams(_Camera.transform.localPosition, _Camera.orthographicSize);
    }

    /// <summary>
    /// These overrides do nothing here, since zoom is handled in Update through pinch and mouse
    /// wheel.
    /// </summary>
    public override void ZoomOut()
    {
    }

    public override void ZoomIn()
    {
    }

    public override void ChangeZoom()
    {
    }
    #endregion

    public override bool CenterHero
    {
        get { return _CenterHero; }
        set { _CenterHero = value; }
    }
}
