/*
 * Plays a random death animation for a hero or mob, holds it for ShowTime, fades it out over
 * FadeTime and then destroys itself. If a dead hero owns it, that hero is reset to start first. A
 * mob death also shows a helmet for its team, animated by mob type.
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour
{
	public float FadeTime = 1f;
	public float ShowTime = 2f;
	public PackedSprite DeathSprite;
	public PackedSprite[] Helmets;
	private PackedSprite _Helm;

	private Entity _Owner;
	private float _Timer;
	private Color _Color;
	private bool _Fade;

	public void Play( Hero owner )
	{
		_Owner = owner;
		DeathSprite.Start();
		int idx = UnityEngine.Random.Range( 0, DeathSprite.animations.Length );
		DeathSprite.PlayAnim( idx );

		_Color = new Color( 1, 1, 1, 0 );
		_Timer = ShowTime;
	}

	public void Play( Mob mob )
	{
		_Owner = mob;
		DeathSprite.Start();
		int idx = UnityEngine.Random.Range( 0, DeathSprite.animations.Length );
		DeathSprite.PlayAnim( idx );

		_Color = new Color( 1, 1, 1, 0 );
		_Timer = ShowTime;

		int team = (int)mob.Team;

		// The team value indexes Helmets directly, and the loop hides the other helmets among the
		// first three.
		_Helm = Helmets[team];
		_Helm.Start();
		_Helm.PlayAnim( (int)mob.Config.MobType );

		for (int i = 0; i < 3; i++)
		{
			if (team != i)
			{
				Helmets[i].Hide (true);
			}
		}
	}

	void Update()
	{
		_Timer -= Time.deltaTime;
		if( _Timer < 0 )
		{
			if( !_Fade )
			{
				_Timer = FadeTime;
				_Fade = true;
			}
			else
			{
				if( _Owner != null && _Owner.IsDead && _Owner.Type == EntityType.Hero )
				{
					_Owner.ResetToStart();
				}
				Destroy( this.gameObject );
			}
		}

		if( _Fade )
		{
			// The timer counts down from FadeTime, so alpha falls from 1 to 0. For example,
			// FadeTime 1 with 0.25 left gives 0.25.
			_Color.a = Mathf.Clamp01( Mathf.Lerp( 0f, 1, _Timer / FadeTime) );

			DeathSprite.SetColor( _Color );
			if( _Helm != null )
			{
				_Helm.SetColor( _Color );
			}
		}
	}
}
