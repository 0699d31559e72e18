/*
 * A cached map overlay that follows one entity and shows health, an optional shield and level, and
 * a hero nickname in PVP when enabled. Setup binds the entity and subscribes to its health
 * changes. PutToCache unbinds the entity and deactivates the object. LateUpdate places the bar at
 * the entity's X and Z plus the offset.
 */
using System;
using UnityEngine;

public class UIMapEntityBar : MonoBehaviour, ICacheable 
{
	public string Layer; 

	public Vector3 Offset;
	public UIProgressBar HealthBar;
	public UIProgressBar ShieldBar;
	public PackedSprite LevelBack;
	public SpriteText Level;
	public SpriteText Name;

	private MapLayerName _Layer;
	private Transform _TM;
	private Entity _Entity;
	private float _HealthBarZ;

	void Awake()
	{
		// The Layer string is parsed only while the enum is still None.
		if( _Layer == MapLayerName.None )
			_Layer = TxtHelper.ToEnum<MapLayerName>( Layer );
		_TM = transform;
		Offset.y = MapLayer.GetDepth( _Layer );
		_HealthBarZ = HealthBar.transform.localPosition.z;
	}

	void Update()
	{
		if( Level.IsVisible )
		{
			Level.Text = _Entity.Level.ToString();
		}
	}

	void LateUpdate()
	{
		var pos = _Entity.Position;
		pos.x += Offset.x;
		// The height is fixed to the map layer depth rather than following the entity.
		pos.y = Offset.y;
		pos.z += Offset.z;
		_TM.localPosition = pos;
	}

	public void PutToCache()
	{
		SetEntity( null );
		gameObject.SetActive( false );
	}

	public void ExtractFromCache()
	{
		gameObject.SetActive( true );
	}

	private void SetEntity( Entity entity )
	{
		if( _Entity != null )
		{
			// Unsubscribing the old entity first stops its health changes from updating this bar
			// after rebinding or caching.
			_Entity.HealthChangedEvent -= HealthChangedHandler;
		}

		_Entity = entity;
		if( _Entity != null )
		{
			_Entity.HealthChangedEvent += HealthChangedHandler;

			if( Config.PVP && Config.Data.ShowNick && _Entity.Type == EntityType.Hero )
			{
				Name.Hide( false );
				var hero = _Entity as Hero;
				// A hero with no owner is labelled as AI, with its localized hero name.
				Name.Text = hero.Owner != null ? hero.Owner.name : "[AI] " + Localization.GetHero( hero.HeroType ).Name;
			}
			else
			{
				Name.Hide( true );
			}
		}
	}

	public void Setup( Entity entity, bool shield, bool level )
	{
		SetEntity( entity );

		ShieldBar.Hide( !shield );
		LevelBack.Hide( !level );
		Level.Hide( !level );
		RepositionItems();
		HealthBar.Start();
		HealthBar.PlayAnim( 0 );
		// Frame 0 is used for the local team and frame 1 for any other team.
		HealthBar.SetCurFrame( _Entity.Team == World.LocalTeam ? 0 : 1 );
		UpdateHealthBar();
	}

	public void Hide( bool value )
	{
		this.gameObject.SetActive( !value );
	}

	void HealthChangedHandler( Entity entity, float oldValue, float value )
	{
		UpdateHealthBar();
	}

	private void UpdateHealthBar()
	{
		HealthBar.Value = _Entity.RelativeHealth;
	}

	public void UpdateShield()
	{
		ShieldBar.Value = _Entity.RelativeShield;
	}

	public void EnableShield( bool value )
	{
		ShieldBar.Hide( !value );
		RepositionItems();
	}

	private void RepositionItems()
	{
		Vector3 pos = HealthBar.transform.localPosition;
		// When the shield is hidden, the health bar moves to Z 0.
		pos.z = ShieldBar.IsVisible ? _HealthBarZ : 0;
		HealthBar.transform.localPosition = pos;
	}
}
