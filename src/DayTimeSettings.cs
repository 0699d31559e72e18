/*
 * Turns game time into a clock hour within a repeating day, and the hour into a day phase. From
 * the phase it derives a tint colour and visibility and audibility factors that other code reads.
 * Update runs CalcParameters first, because CalcColor and CalcCoefs both read the phase and the
 * progress value it sets. Create makes the instance once, and its constructor calls Update(0) so
 * the values exist right away. Instance is null until Create has run.
 */
using UnityEngine;

public class DayTimeSettings
{
	private static DayTimeSettings _Instance;
	private DayTimeDesc _Desc;
    private float _GameTime;
    private DayTime _DayTime;
    /// <summary>
    /// Progress through the current phase, from 0 at the start of the phase toward 1 at its end.
    /// </summary>
    private float _T;
	private float _Time;
    private float _VisibilityCoef;
    private float _AudiobilityCoef;
    private Color _Color;


    private DayTimeSettings()
	{
	    _Desc = new DayTimeDesc();
        Update(0);
	}

	public static DayTimeSettings Instance
	{
		get { return _Instance; }
	}

	public static void Create()
	{
		if (_Instance != null)
		{
			return;
		}
		_Instance = new DayTimeSettings();
	}

	/// <summary>
	/// Stores the time and computes the day phase, the colour and the factors for it.
	/// </summary>
	public void Update(float gameTime)
	{
        _GameTime = gameTime;
        CalcParameters();
        CalcColor();
        CalcCoefs();
	}

    public string GetTimeDescription()
    {
        // The hour is printed with no decimals and the phase name is appended after it.
        return _Time.ToString("f0") + ":00, "+_DayTime;
    }

	private void CalcColor()
	{
		switch (_DayTime)
		{
			case DayTime.Night:
				_Color = _Desc.Colors[3];
				break;
			case DayTime.Morning:
				// Morning blends from the night colour to Colors[0] over its first half, then from
				// Colors[0] to Colors[1]; at _T 0.75 the colour is halfway between Colors[0] and
				// Colors[1].
				if (_T < 0.5f)
				{
					_Color = Color.Lerp(_Desc.Colors[3], _Desc.Colors[0], _T*2);
				}
				else
				{
				    _Color = Color.Lerp(_Desc.Colors[0], _Desc.Colors[1], (_T-0.5f)*2);
				}
				break;
			case DayTime.Day:
				_Color = _Desc.Colors[1];
				break;
			case DayTime.Evening:
				if (_T < 0.5f)
				{
					_Color = Color.Lerp(_Desc.Colors[1], _Desc.Colors[2], _T * 2);
				}
				else
				{
					_Color = Color.Lerp(_Desc.Colors[2], _Desc.Colors[3], (_T - 0.5f) * 2);
				}
				break;
		}
	}

    private void CalcParameters()
    {
		// Example: with Length 600, StartTime 6 and game time 150, this gives 0.25, plus 0.25, so
		// hour 12; the modulo wraps times past midnight.
		_Time = _GameTime % _Desc.Length / _Desc.Length;
		_Time += _Desc.StartTime / 24.0f;
		_Time = 24 * (_Time % 1.0f);

		if (_Desc.DayOnly)
		{
			_DayTime = DayTime.Day;
			_T = 0;
			return;
		}

		// Night spans midnight, so it covers the hours before DayTimes[0] and those from
		// DayTimes[3] on, and its length adds both parts.
		if (_Time < _Desc.DayTimes[0] || _Time >= _Desc.DayTimes[3])
		{	
			_DayTime = DayTime.Night;
			float nightLength = _Desc.DayTimes[0] + (24 - _Desc.DayTimes[3]);
			if (_Time >= _Desc.DayTimes[3])
			{
				_T = (_Time - _Desc.DayTimes[3]) / nightLength;
			} 
			else
			{
				// Before dawn, the part of the night already past before midnight is added: with
				// DayTimes 6 and 22, hour 2 gives (2+2)/8 = 0.5.
				_T = (24 - _Desc.DayTimes[3] + _Time) / nightLength;
			}

		}
		else if (_Desc.DayTimes[0] <= _Time && _Time < _Desc.DayTimes[1])
		{	
			_DayTime = DayTime.Morning;
			_T = (_Time - _Desc.DayTimes[0]) / (_Desc.DayTimes[1] - _Desc.DayTimes[0]);
		}
		else if (_Desc.DayTimes[1] <= _Time && _Time < _Desc.DayTimes[2])
		{
			_DayTime = DayTime.Day;
			_T = (_Time - _Desc.DayTimes[1]) / (_Desc.DayTimes[2] - _Desc.DayTimes[1]);
		}
		else if (_Desc.DayTimes[2] <= _Time && _Time < _Desc.DayTimes[3])
		{
			_DayTime = DayTime.Evening;
			_T = (_Time - _Desc.DayTimes[2]) / (_Desc.DayTimes[3] - _Desc.DayTimes[2]);
		}
    }

    private void CalcCoefs()
    {
        switch (_DayTime)
        {
            case DayTime.Day:
                _VisibilityCoef = 1.0f;
                _AudiobilityCoef = 1.0f;
                break;
            case DayTime.Night:
                _VisibilityCoef = _Desc.NightVisibilityCoef;
                _AudiobilityCoef = _Desc.NightAudibilityCoef;
                break;
            case DayTime.Morning:
                // In the morning the factors rise from the night values to 1 as _T grows; in the
                // evening they fall back the other way.
                _VisibilityCoef = Mathf.Lerp(_Desc.NightVisibilityCoef, 1.0f, _T);
                _AudiobilityCoef = Mathf.Lerp(_Desc.NightAudibilityCoef, 1.0f, _T);
                break;
            case DayTime.Evening:
                _VisibilityCoef = Mathf.Lerp(1.0f, _Desc.NightVisibilityCoef, _T);
                _AudiobilityCoef = Mathf.Lerp(1.0f, _Desc.NightAudibilityCoef, _T);
                break;
        }
    }

    public float VisibilityCoef
    {
        get { return _VisibilityCoef; }
    }

    public float AudiobilityCoef
    {
        get { return _AudiobilityCoef; }
    }

    public Color Color
    {
        get { return _Color; }
    }
}
