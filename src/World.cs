using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle scene's driver: the singleton that owns the battle's time and state, the heroes, the shops,
/// the effect pools and the scene's routes and bases, and that answers the units' questions about the map.
/// </summary>
public class World : MonoBehaviour
{
	public const string BonusPrefab = "World/Prefabs/Bonus";
	public const string GrenadePrefab = "World/Prefabs/Grenade";

	public static World Instance;

	public PhotonView NetView;
	public HeroGUI HeroGUI;
	public MoveEffect MoveEffect;
	public TargetEffect TargetEffect;
	public Route[] Routes;

	public GameState GameState;
	public bool Pause;
	public float GameTime;
	public TeamType WinTeam;
	/// <summary>Heroes killed by each team, indexed by the team value.</summary>
	public int[] Score = new int[3];

	public System.Action OnSecond;
	public System.Action OnEndGame;

	public Hero LocalHero { get; set; }
	public Hero[] Heroes = new Hero[0];

	private BattleShopsGroup _Shops;
	private float _SecondTimer;

	/// <summary>
	/// The master client runs the battle; offline (PvE) this process is the master. Valid before any unit wakes.
	/// </summary>
	public static bool IsServer
	{
		get { return PhotonNetwork.isMasterClient; }
	}

	/// <summary>
	/// The local player's team: Blue in PvE, the player's Team property in PvP.
	/// </summary>
	public static TeamType LocalTeam
	{
		get
		{
			object team = Config.PVP && PhotonNetwork.player != null ? PhotonNetwork.player.customProperties[PlayerProperties.Team] : null;
			return team != null ? (TeamType)(int)team : TeamType.Blue;
		}
	}

	public BattleShopsGroup Shops
	{
		get { return _Shops; }
	}

	private void Awake()
	{
		Instance = this;
		SoundManager.Init();
		SoundManager.Instance.MakeCache();
		CacheManager.Init();
		CaptionEffectManager.Init();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.ClearCache();
		}
	}

	/// <summary>
	/// Opens the battle shops for the heroes in Heroes (the server generates their stock from then on).
	/// </summary>
	public void StartShops(BattleShopType type)
	{
		_Shops = new BattleShopsGroup(type);
		if (IsServer)
		{
			_Shops.Start();
		}
	}

	private void Update()
	{
		if (Pause || GameState == GameState.End)
		{
			return;
		}

		GameTime += Time.deltaTime;
		if (IsServer && _Shops != null)
		{
			_Shops.Update(GameTime);
		}

		_SecondTimer += Time.deltaTime;
		while (_SecondTimer >= 1f)
		{
			_SecondTimer -= 1f;
			if (OnSecond != null)
			{
				OnSecond();
			}
		}
	}

	#region map queries

	private static bool IsAlive(Entity entity)
	{
		return entity != null && entity.gameObject.activeInHierarchy && !entity.IsDead;
	}

	/// <summary>
	/// The live units within radius of centre on the map plane (their own radius counts), in a new list.
	/// </summary>
	public List<Entity> GetEntities(Vector3 centre, float radius)
	{
		var result = new List<Entity>();
		foreach (Entity entity in FindObjectsOfType<Entity>())
		{
			if (!IsAlive(entity))
			{
				continue;
			}
			Vector3 d = entity.Position - centre;
			d.y = 0f;
			if (d.magnitude <= radius + entity.ColliderRadius)
			{
				result.Add(entity);
			}
		}
		return result;
	}

	/// <summary>
	/// The live enemies of ownTeam that the ray from origin along dir touches within range, nearest first, in a
	/// new list. With withAllies the units of ownTeam count too.
	/// </summary>
	public List<Entity> GetEntities(Vector3 origin, Vector3 dir, float range, TeamType ownTeam, bool withAllies)
	{
		var result = new List<Entity>();
		dir.y = 0f;
		dir = dir.normalized;
		foreach (Entity entity in FindObjectsOfType<Entity>())
		{
			if (!IsAlive(entity) || (!withAllies && entity.Team == ownTeam))
			{
				continue;
			}
			Vector3 d = entity.Position - origin;
			d.y = 0f;
			float along = Vector3.Dot(d, dir);
			if (along < 0f || along > range + entity.ColliderRadius)
			{
				continue;
			}
			if ((d - dir * along).magnitude <= entity.ColliderRadius)
			{
				result.Add(entity);
			}
		}
		result.Sort((a, b) => (a.Position - origin).sqrMagnitude.CompareTo((b.Position - origin).sqrMagnitude));
		return result;
	}

	/// <summary>
	/// The live unit under a point of the map, the nearest one if several; null if none.
	/// </summary>
	public Entity GetEntity(Vector3 worldPos)
	{
		Entity result = null;
		float best = float.MaxValue;
		foreach (Entity entity in GetEntities(worldPos, 0f))
		{
			Vector3 d = entity.Position - worldPos;
			d.y = 0f;
			if (d.sqrMagnitude < best)
			{
				best = d.sqrMagnitude;
				result = entity;
			}
		}
		return result;
	}

	/// <summary>
	/// The route of the given lane that the team routeTeam walks; a route of the mob's own team on that lane when
	/// there is none, then any route.
	/// </summary>
	public Route GetRoute(TeamType mobTeam, byte lane, byte routeTeam)
	{
		Route fallback = null;
		for (int i = 0; i < Routes.Length; i++)
		{
			Route route = Routes[i];
			if (route.Lane == lane && route.Team == (TeamType)routeTeam)
			{
				return route;
			}
			if (fallback == null || (route.Lane == lane && route.Team == mobTeam))
			{
				fallback = route;
			}
		}
		return fallback;
	}

	public Basement GetBasement(TeamType team)
	{
		foreach (Basement basement in FindObjectsOfType<Basement>())
		{
			if (basement.Team == team)
			{
				return basement;
			}
		}
		return null;
	}

	#endregion

	/// <summary>
	/// Counts the heroes each team has killed, after a hero kill.
	/// </summary>
	public void UpdateScore()
	{
		var score = new int[3];
		for (int i = 0; i < Heroes.Length; i++)
		{
			if (Heroes[i] != null)
			{
				score[(int)Heroes[i].Team] += Heroes[i].Stats.KilledHeroes;
			}
		}
		Score = score;
	}

	#region captions

	public void SpawnDamageEffect(Entity attacker, Entity target, float amount, bool critical)
	{
		CaptionEffectManager.Add(target, CaptionEffectName.Damage, Mathf.RoundToInt(amount) + (critical ? "!" : ""));
	}

	public void SpawnShieldEffect(Entity attacker, Entity target, float amount)
	{
		CaptionEffectManager.Add(target, CaptionEffectName.Shield, "-" + Mathf.RoundToInt(amount));
	}

	public void SpawnHealthEffect(Unit healer, Entity target, float value)
	{
		CaptionEffectManager.Add(target, CaptionEffectName.Health, "+" + Mathf.RoundToInt(value));
	}

	public void SpawnMoneyEffect(Hero hero, Entity victim, float value)
	{
		if (hero == LocalHero)
		{
			CaptionEffectManager.Add(victim, CaptionEffectName.Money, "+" + Mathf.RoundToInt(value));
		}
	}

	/// <summary>
	/// Money the hero gains (positive) or loses (negative), shown over the hero.
	/// </summary>
	public void SpawnMoneyEffect(Hero hero, float value)
	{
		if (hero == LocalHero)
		{
			CaptionEffectManager.Add(hero, CaptionEffectName.Money, (value > 0 ? "+" : "") + Mathf.RoundToInt(value));
		}
	}

	public void SpawnExperienceEffect(Hero hero, Entity victim, int value)
	{
		if (hero == LocalHero)
		{
			CaptionEffectManager.Add(hero, CaptionEffectName.Experience, "+" + value);
		}
	}

	#endregion

	public Bonus SpawnBonus(Vector3 pos, int configIndex)
	{
		GameObject go = PhotonNetwork.Instantiate(BonusPrefab, pos, Quaternion.identity, 0, new object[] { configIndex });
		return go.GetComponent<Bonus>();
	}

	#region RPC

	[RPC]
	public void RPC_SpawnGrenade(int ownerViewID, string itemId, Vector3 target)
	{
		Entity owner = Entity.GetEntity(ownerViewID);
		if (owner == null)
		{
			return;
		}
		PhotonNetwork.Instantiate(GrenadePrefab, owner.Position, Quaternion.identity, 0, new object[] { ownerViewID, itemId, target });
	}

	[RPC]
	public void RPC_ShopUpdatedContent(float resetTime, string shopItemsXml)
	{
		_Shops.SetData(resetTime, XML.DeserializeFromString<ShopItem[]>(shopItemsXml));
	}

	/// <summary>
	/// A hero asks the server to buy an item of its shop: it must be in stock, allowed for the hero, fit its
	/// inventory, and the hero must afford its price.
	/// </summary>
	[RPC]
	public void RPC_BuyItem(int heroViewID, string itemId)
	{
		Hero hero = Entity.GetEntity(heroViewID) as Hero;
		if (hero == null || _Shops == null)
		{
			return;
		}
		BattleShop shop = _Shops.GetBattleShop(heroViewID);
		int price = hero.GetItemPrice(itemId);
		if (!shop.HasItem(itemId) || shop.GetItem(itemId).IsEmpty || price > hero.Money || !BattleShop.CanByItem(itemId, hero))
		{
			return;
		}
		hero.SpendMoney(price);
		shop.SellItem(itemId);
		hero.GiveItem(itemId);
	}

	#endregion
}
