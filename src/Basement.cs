/*
 * A team's base building. On Start it deactivates its shop picture and GUI collider, also
 * disabling the collider for other teams, hides its map bar and shows its team's sprite frame. It
 * then hooks a zone trigger, through which the server tells all clients when a same-team hero
 * enters or leaves.
 */
using UnityEngine;

public class Basement : Building 
{
	public Turret Turret;
	public PackedSprite SpritePicture;
	public PackedSprite ShopPicture;
	public Spawner[] Spawners;

	Effect _ShopEffect;
	PackedSprite _Sprite;
	public ZoneTrigger Trigger;

	protected override void Awake()
	{
		base.Awake();

		// Suffixing the team gives same-named bases a different name per team.
		InternalName = this.name + "_" + Team;
	}

	protected override void Start()
	{
		base.Start();

		ShopPicture.gameObject.SetActive( false );
		GUICollider.gameObject.SetActive( false );

		if ( World.LocalTeam != Team )
		{
            GUICollider.enabled = false;
		}
		else
		{
		}

		Hide( true );

		SpritePicture.PlayAnim( 0 );
		// The team value minus one is the frame index, so team 1 shows frame 0.
		SpritePicture.SetCurFrame( ((int)Team) - 1 );

		Trigger.EnterEvent += OnEnter;
		Trigger.ExitEvent += OnExit;
	}

	void OnEnter( Collider other )
	{
		var hero = other.gameObject.GetComponent<Hero>();
		if( World.IsServer && hero != null && hero.Team == this.Team )
		{
			hero.NetView.RPC( "RPC_NearBase", PhotonTargets.All, true );
		}
	}

	void OnExit( Collider other )
	{
		var hero = other.gameObject.GetComponent<Hero>();
		if( World.IsServer && hero != null && hero.Team == this.Team )
		{
			hero.NetView.RPC( "RPC_NearBase", PhotonTargets.All, false );
		}
	}

	protected override void Hide( bool value )
	{
		_UIMapEntityBar.Hide( true );
	}
}
