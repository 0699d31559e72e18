/*
 * Shows a command icon that is opaque and pulsing while selected, and half-transparent at its base
 * scale otherwise. The write-only Selected property redraws only when the value changes, and Start
 * applies the initial state.
 */
using UnityEngine;
public class UICommandButton : MonoBehaviour
{
    public PackedSprite Picture;

    private bool _Selected;
    private float _Scale;
    private Transform _Transform;

    [HideInInspector]
    public bool Selected
    {
        set
        {
            if (_Selected != value)
            {
                _Selected = value;
                UpdateSelected();
            }
        }
    }

    private void Awake()
    {
        _Transform = Picture.transform;
        // The base scale is taken from x only and later applied to both x and y, with z fixed at
        // 1.
        _Scale = _Transform.localScale.x;
    }

    private void Start()
    {
        UpdateSelected();
    }

    private void UpdateSelected()
    {
        if (_Selected)
            Picture.Color = Color.white;
        else
        {
            Picture.Color = new Color(1f, 1f, 1f, 0.5f);
            // Only the unselected branch resets the scale; while selected, Update sets the scale
            // every frame.
            _Transform.localScale = new Vector3(_Scale, _Scale, 1f);
        }
    }

    private void Update()
    {
        if (_Selected)
        {
            // Pulses ±10% around the base scale while selected; deselecting restores the base.
            float val = _Scale * (0.1f * Mathf.Sin(Time.timeSinceLevelLoad * 10f) + 1);
            _Transform.localScale = new Vector3(val, val, 1f);
        }
    }
}
