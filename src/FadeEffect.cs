/*
 * After Play, steps a sprite's alpha through fade-in, show and fade-out phases, then deactivates
 * its object or destroys it if DisposeOnEnd was set. It can also pulse the X and Z scale with a
 * sine wave. Subclasses set their timings in Awake. ControlExternally stops the timed cycle, so
 * SetAlpha can drive alpha directly.
 */
using UnityEngine;

public class FadeEffect : MonoBehaviour
{
	public bool Scale;
	public float ScaleHz;
	public float ScaleCoef;

	public float FadeInTime = 0.1f;
	public float ShowTime = 2.5f;
	public float FadeOutTime = 0.5f;

	public bool ControlExternally;
	protected bool _Destroy;

	private Color _Color;
	private float _Timer;
	private float _ScaleTimer;
	private PackedSprite _Sprite;
	private State _State;
	private Transform _TM;
	private float _Scale;

	enum State
	{
		FadeIn,
		Show,
		FadeOut,
	}

	protected virtual void Awake()
	{
		_Sprite = GetComponent<PackedSprite>();
		_Color = new Color( 1, 1, 1, 1 );
		_TM = transform;
		// The base scale is read from X only and is applied to both X and Z while pulsing.
		_Scale = _TM.localScale.x;
	}

	protected virtual void Start()
	{
	}

	public void SetVisible( bool value )
	{
		_Sprite.Hide( !value );
	}

	void Update()
	{
		if( ControlExternally )
		{
			return;
		}

		if( Scale )
		{
			_ScaleTimer += Time.deltaTime;
			// For example, with base 1 and ScaleCoef 0.1 the scale swings between 0.9 and 1.1.
			float cf = _Scale * (1 + ScaleCoef * Mathf.Sin( _ScaleTimer * ScaleHz ));
			_TM.localScale = new Vector3( cf, 1, cf );
		}

		_Timer -= Time.deltaTime;
		switch( _State )
		{
			case State.FadeIn:
				if( _Timer <= 0 )
				{
					// Adding rather than assigning carries this frame's overshoot into the next
					// phase.
					_Timer += ShowTime;
					_Color.a = 1;
					_State = State.Show;
				}
				else
				{
					// The timer falls from FadeInTime, so alpha rises from 0 to 1.
					_Color.a = 1f - _Timer / FadeInTime;
				}

				_Sprite.SetColor( _Color );
				break;

			case State.Show:
				if( _Timer <= 0 )
				{
					_Timer += FadeOutTime;
					_State = State.FadeOut;
				}
				break;

			case State.FadeOut:
				if( _Timer <= 0 )
				{
					if (_Destroy)
					{
						Destroy( gameObject );
					}
					else
					{
						this.gameObject.SetActive( false );
					}
				}
				else
				{
					_Color.a = _Timer / FadeOutTime;
				}

				_Sprite.SetColor( _Color );
				break;
		}
	}

	public void Play()
	{
		_ScaleTimer = 0;
		_Color.a = 1;
		// Zero-length phases are skipped when picking the first one, and a zero FadeInTime starts
		// fully opaque.
		if( FadeInTime > 0 )
		{
			_State = State.FadeIn;
			_Timer = FadeInTime;
			_Color.a = 0;
		}
		else if( ShowTime > 0 )
		{
			_State = State.Show;
			_Timer = ShowTime;
		}
		else
		{
			_State = State.FadeOut;
			_Timer = FadeOutTime;
		}

		this.gameObject.SetActive( true );
		if( _Sprite.animations.Length > 0 )
		{
			_Sprite.PlayAnim( 0 );
		}

		_Sprite.SetColor( _Color );
	}

	public bool DisposeOnEnd
	{
		set { this._Destroy = value; }
	}

	public void SetAlpha( float value )
	{
		if( ControlExternally )
		{
			_Color.a = value;
			_Sprite.Color = _Color;
		}
	}
}
