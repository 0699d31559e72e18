/*
 * Fills one row of a match results panel: hero name, level, kills, deaths, money, mob and turret
 * kills, stars, rating, team background, hero icon and worn garment icons. Setup must run before
 * the rest, because it builds the hero icon and garment icons that Show and the event handlers
 * use. Show(true) subscribes to the hero's visibility, inventory, kill and respawn events and
 * keeps refreshing every frame. Show(false) unsubscribes and leaves a static snapshot. A dead
 * hero's icon turns black and shows a respawn countdown, and an unseen hero's icon is drawn
 * semi-transparent.
 */
using UnityEngine;

public class UIPlayerResultPanel : MonoBehaviour 
{
	public GameObject HeroIconPrefab;
	public GameObject ItemIconPrefab;
	public GameObject RedBack;
	public GameObject BlueBack;
	public SpriteText PlayerName;
	public SpriteText HeroLevel;
	public GameObject HeroIconPlace;
	public SpriteText KillCount;
	public SpriteText DeathCount;
	public PackedSprite[] ItemPlaces;
	public SpriteText MoneyCount;
	public SpriteText MobCount;
	public SpriteText TurretCount;
	public SpriteText StarsCount;
	public SpriteText RatingText;
	public SpriteText RespawnTime;

	/// <summary>
	/// Black tint applied to a dead hero's icon.
	/// </summary>
	Color _DeadColor = new Color (0f, 0f, 0f, 1f);
	/// <summary>
	/// White at 40% alpha, used when the hero is not visible to the local side.
	/// </summary>
	Color _InvisibleColor = new Color (1f, 1f, 1f, 0.4f);
	/// <summary>
	/// True between Subscribe and Unsubscribe. Update refreshes only while this is set, and
	/// Unsubscribe does nothing while it is clear.
	/// </summary>
	bool _Subscribed;

	Hero _Hero;
	PackedSprite _HeroIcon;
	PackedSprite[] _Items;

	public void Setup( Hero hero )
	{
		_Hero = hero;
		RespawnTime.Text = string.Empty;
		PlayerName.Text = hero.Owner == null ? hero.name : hero.Owner.name;
		HeroLevel.Text = hero.Level.ToString();

		GameObject heroIconInstance = (GameObject)Instantiate (HeroIconPrefab);
		_HeroIcon = heroIconInstance.GetComponent<PackedSprite> ();
		_HeroIcon.PlayAnim (hero.HeroConfig.HeroType.ToString ());
		_HeroIcon.transform.parent = HeroIconPlace.transform;
		Vector3 pos = new Vector3 (0, 0, -0.1f);
		_HeroIcon.transform.localPosition = pos; 
		_HeroIcon.transform.localScale = Vector3.one;

		// _Items is indexed by slot type number, as ItemPlaces is. Entries for non-garment slots
		// stay null, and OnSlotUpdated only touches garment indices.
		_Items = new PackedSprite[(int)SlotType.Count];
		for(int i = 0; i < _Items.Length; ++i)
		{
			InventorySlot slot = _Hero.Inventory[ (SlotType) i ];
			if( !ItemHelper.IsInventoryType( slot.Type, InventoryType.Garment ) )
				continue;

			GameObject iconItemInstance = (GameObject)Instantiate (ItemIconPrefab);
			PackedSprite item = iconItemInstance.GetComponent<PackedSprite> ();
			item.Start();

			if( !slot.IsEmpty )
			{
				item.PlayAnim( slot.Item.Name );
				// Each ItemPlace shows a silhouette for an empty slot, and the silhouette is
				// hidden once an item icon covers it.
				HideItemSilhouette( i );
			}
			else
			{
				item.Hide( true );
			}
			item.transform.parent = ItemPlaces[i].transform;
			pos = new Vector3 (0, 0, -0.1f); 
			item.transform.localPosition = pos; 
			item.transform.localScale = new Vector3 (0.4f, 0.4f, 1); 
			_Items[i] = item;
		}
	}

	public void Show( bool subscribe )
	{
		KillCount.Text = _Hero.Stats.KilledHeroes.ToString();
		DeathCount.Text = _Hero.Stats.Deathes.ToString();
		MoneyCount.Text = ( (int)_Hero.Stats.TotalMoney ).ToString();
		MobCount.Text = _Hero.Stats.KilledMobs.ToString();
		TurretCount.Text = _Hero.Stats.KilledTurrets.ToString();

		// Stars are computed only after the game ends in PVP. A win is judged by comparing the
		// world's winning team with the hero's team.
		if( World.Instance.GameState == GameState.End && Config.PVP )
		{
			int stars = HeroStats.CalcReward( _Hero, World.Instance.WinTeam == _Hero.Team );
			StarsCount.Text = stars.ToString();
		}
		else
		{
			StarsCount.Text = "-";
		}

		if( Config.PVP )
		{
			int rating = CalcRating();
			// The score is reported only at game end and only for the hero owned by the local
			// player.
			if( World.Instance.GameState == GameState.End && _Hero.Owner != null && _Hero.Owner.isLocal )
			{
				ReportScore( "com.ralnotra.teamforce.leaderboard.pvptrophies", rating );
			}
			RatingText.Text = rating.ToString();
		}
		else
		{
			RatingText.Text = "-";
		}

		RedBack.renderer.enabled = _Hero.Team == TeamType.Red;
		BlueBack.renderer.enabled = _Hero.Team == TeamType.Blue;
		_HeroIcon.PlayAnim (_Hero.HeroType.ToString ());
		UpdateGarment ();

		if( subscribe )
		{
			// The guard keeps repeated Show(true) calls from adding the same handlers twice.
			if( !_Subscribed )
				Subscribe ();
			UpdateData( _Hero.IsDead );
		}
		else
		{
			// The snapshot path resets the icon to white and clears the countdown, overriding the
			// dead tint that UpdateData may have just applied.
			Unsubscribe ();
			UpdateData( _Hero.IsDead );
			_HeroIcon.SetColor( Color.white );
			RespawnTime.Text = string.Empty;
		}
	}


	private void ReportScore (string leaderboardid, long score)
	{
	}

	public void Hide()
	{
	}

	void Update()
	{
		if( !_Subscribed )
			return;

		UpdateData( _Hero.IsDead );
	}

	void UpdateData( bool heroIsDead )
	{
		KillCount.Text = _Hero.Stats.KilledHeroes.ToString();
		DeathCount.Text = _Hero.Stats.Deathes.ToString();
		MobCount.Text = _Hero.Stats.KilledMobs.ToString();
		TurretCount.Text = _Hero.Stats.KilledTurrets.ToString();
		HeroLevel.Text = _Hero.Level.ToString();
		MoneyCount.Text = ( (int)_Hero.Stats.TotalMoney ).ToString();
		
		if( heroIsDead )
		{
			_HeroIcon.SetColor( _DeadColor );
			// For example, 4.2 seconds remaining displays as 5.
			RespawnTime.Text = Mathf.CeilToInt( _Hero.RespawnTime ).ToString();
		}
		else
		{
			RespawnTime.Text = string.Empty;
			UpdateVisibility();
		}
		
		if( Config.PVP )
		{
			RatingText.Text = CalcRating().ToString();
		}
		else
		{
			RatingText.Text = "-";
		}
	}

	int CalcRating()
	{ 
		return _Hero.Stats.CalcRating( _Hero.Team,  World.Instance.GameState == GameState.End );
	}

	void Subscribe()
	{
		_Subscribed = true;
		// Visibility events are followed only for heroes not on the local team. Unsubscribe checks
		// the same condition before removing the handler.
		if( _Hero.Team != World.LocalTeam )
			_Hero.VisibilityChangedEvent += OnVisibilityChanged;
		_Hero.Inventory.OnSlotUpdated += OnSlotUpdated;
		_Hero.KilledEvent += OnWasKilled;
		_Hero.RespawnedEvent += RespawnedHandler;
	}
	
	public void Unsubscribe()
	{
		if( !_Subscribed )
			return;
		
		_Subscribed = false;
		
		if( _Hero.Team != World.LocalTeam )
		 	_Hero.VisibilityChangedEvent -= OnVisibilityChanged;
		_Hero.Inventory.OnSlotUpdated -= OnSlotUpdated;
		_Hero.KilledEvent -= OnWasKilled;
		_Hero.RespawnedEvent -= RespawnedHandler;
	}

	void OnWasKilled (Entity entity)
	{
		_HeroIcon.SetColor (_DeadColor);
	}

	/// <summary>
	/// Restores the icon colour after death through the visibility path and clears the countdown.
	/// </summary>
	void RespawnedHandler (Hero hero)
	{
		OnVisibilityChanged ();
		RespawnTime.Text = string.Empty;
	}

	void OnVisibilityChanged ()
	{
		// A dead hero keeps the dead tint even when its visibility changes.
		if (_Hero.IsDead)
			return;
		UpdateVisibility ();
	}

	void UpdateVisibility()
	{
		if( _Hero.IsLocalVisible )
			_HeroIcon.SetColor (Color.white); 
		else
			_HeroIcon.SetColor (_InvisibleColor);
	}

	/// <summary>
	/// Replays each garment slot through OnSlotUpdated so the icons match the current inventory.
	/// </summary>
	void UpdateGarment()
	{
		Inventory inv = _Hero.Inventory;
		for(int i = 0; i < (int)SlotType.Count; ++i )
		{
			InventorySlot slot = inv[ (SlotType)i ];
			if( ItemHelper.IsInventoryType( slot.Type, InventoryType.Garment ) )
				OnSlotUpdated( slot.Type, slot );
		}

	}

	void OnSlotUpdated (SlotType slotType, InventorySlot slot)
	{
		if( !ItemHelper.IsInventoryType( slotType, InventoryType.Garment ) )
			return;

		int index = (int)slotType;

		if( slot.IsEmpty )
		{
			_Items[index].Hide( true );
			ItemPlaces[ index ].Hide( false );
		}
		else
		{
			// The icon is shown and then hidden again if its animation is missing. The silhouette
			// stays hidden either way, which leaves the place blank.
			_Items[index].Hide( false );
			HideItemSilhouette( index );
			bool avail = _Items[index].GetAnim( slot.Item.Name ) != null;
			_Items[index].Hide( !avail );

			if( avail )
			{
				_Items[index].Start();
				_Items[index].PlayAnim( slot.Item.Name );
			}
			else
			{
				Debug.LogWarning( "Picture " + slot.Item.Name + " not found!" );
			}
		}
	}

	void HideItemSilhouette( int index )
	{
		ItemPlaces[ index ].Hide( true );
	}
}
