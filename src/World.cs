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
	public const string HeroPrefab = "World/Prefabs/Hero";

	public static World Instance;

	public PhotonView NetView;
	public HeroGUI HeroGUI;
	public BriefingGUI BriefingGUI;
	public ConfirmGUI ConfirmGUI;
	public WaitingGUI WaitingGUI;
	/// <summary>The results of a PvP battle: a panel a hero, and the button back to the lobby.</summary>
	public GameObject ResultsGUI;
	public UIPlayerResultPanel[] ResultPanels;
	[HideInInspector]
	public TutorialGUI TutorialGUI;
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
	public Quest Quest { get; private set; }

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
		TutorialGUI = CommonUtils.LoadGameObject<TutorialGUI>("GUI/TutorialGUI");
		TutorialGUI.Init("Camera");
	}

	/// <summary>
	/// A PvE mission: the server puts the local hero, its allies and its enemies at their bases, and the briefing
	/// opens (it pauses the battle until it is closed).
	/// </summary>
	private void Start()
	{
		if (Config.PVP)
		{
			StartPvp();
			return;
		}
		if (!IsServer)
		{
			return;
		}

		MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(Profile.Instance.CurrentMission);
		MissionHeroConfig config = mission.Heroes;
		var heroes = new List<Hero>();
		heroes.Add(SpawnHero(TeamType.Blue, 0, new object[] { PhotonNetwork.player.ID }));
		for (int i = 0; i < config.AllyHeroCount && config.AllyHeroes.Length > 0; i++)
		{
			HeroType type = config.AllyHeroes[i % config.AllyHeroes.Length];
			heroes.Add(SpawnHero(TeamType.Blue, i + 1, new object[] { -1, (int)type, config.SkillPoints, (int)TeamType.Blue, i + 1 }));
		}
		for (int i = 0; i < config.EnemyHeroCount && config.EnemyHeroes.Length > 0; i++)
		{
			HeroType type = config.EnemyHeroes[i % config.EnemyHeroes.Length];
			int points = config.SkillPoints + config.AdditionalSkillPoints;
			heroes.Add(SpawnHero(TeamType.Red, i, new object[] { -1, (int)type, points, (int)TeamType.Red, i }));
		}
		Heroes = heroes.ToArray();
		LocalHero = Heroes[0];
		WatchBases();

		Quest = new Quest(LocalHero);
		StartShops(BattleShopType.OneForTeam);
		GameState = GameState.Game;
		Statistics.StartMission();

		BriefingGUI.BriefingState = BriefingState.Briefing;
		BriefingGUI.Show();
	}

	private void WatchBases()
	{
		foreach (Basement basement in FindObjectsOfType<Basement>())
		{
			basement.Turret.KilledEvent += BaseKilled;
		}
	}

	/// <summary>
	/// A PvP arena: the local player tells the room it has loaded the level, and the battle waits (the waiting
	/// panel shows) until the master client has seen every player load, or the loading time is up.
	/// </summary>
	private void StartPvp()
	{
		PhotonNetwork.isMessageQueueRunning = true;
		GameState = GameState.Waiting;
		var props = new ExitGames.Client.Photon.Hashtable();
		props[PlayerProperties.LevelLoaded] = true;
		PhotonNetwork.player.SetCustomProperties(props);
		WaitingGUI.gameObject.SetActive(true);
	}

	private static bool AllPlayersLoaded()
	{
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			object type = player.customProperties[PlayerProperties.PlayerType];
			if (type != null && (PlayerType)type == PlayerType.Player && !true.Equals(player.customProperties[PlayerProperties.LevelLoaded]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The master puts the room's players (PvP) and bots on their teams and slots, and the battle begins for all.
	/// </summary>
	private void BeginPvp()
	{
		var heroes = new List<Hero>();
		foreach (RoomPlayerInfo player in RoomDlg.GetRoomPlayers())
		{
			object[] data = player.IsBot ? new object[] { -1, (int)player.Hero, player.SkillPoints, (int)player.Team, (int)player.Slot } : new object[] { player.ID };
			heroes.Add(SpawnHero(player.Team, player.Slot, data));
		}
		Heroes = heroes.ToArray();
		LocalHero = heroes.Find(h => h.Owner != null && h.Owner.isLocal);
		WatchBases();
		StartShops(BattleShopType.OneForTeam);
		Statistics.StartPvpBattle();
		NetView.RPC("RPC_BeginPvp", PhotonTargets.All);
	}

	[RPC]
	private void RPC_BeginPvp()
	{
		GameTime = 0f;
		GameState = GameState.Game;
		WaitingGUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// A hero of the team at its base, a step apart for each slot.
	/// </summary>
	private Hero SpawnHero(TeamType team, int slot, object[] data)
	{
		Vector3 position = GetBasement(team).Position + new Vector3(team == TeamType.Blue ? 1.5f : -1.5f, 0f, 1.2f * slot - 1.2f);
		GameObject go = PhotonNetwork.Instantiate(HeroPrefab, position, Quaternion.identity, 0, data);
		return go.GetComponent<Hero>();
	}

	/// <summary>
	/// The turret of a base is destroyed: its killer counts it, and the other team wins.
	/// </summary>
	private void BaseKilled(Entity killer)
	{
		Hero hero = killer as Hero;
		if (hero != null)
		{
			hero.Stats.KilledBases++;
		}
		foreach (Basement basement in FindObjectsOfType<Basement>())
		{
			if (basement.Turret.IsDead)
			{
				EndGame(basement.Team == TeamType.Blue ? TeamType.Red : TeamType.Blue);
				return;
			}
		}
	}

	/// <summary>
	/// The battle is over: everything stops, the quest gives its stars, and the briefing shows the result.
	/// </summary>
	private void EndGame(TeamType winTeam)
	{
		if (GameState == GameState.End)
		{
			return;
		}
		WinTeam = winTeam;
		GameState = GameState.End;
		if (OnEndGame != null)
		{
			OnEndGame();
		}
		if (_Shops != null && _Shops.IsStarted)
		{
			_Shops.Stop();
		}

		if (Config.PVP)
		{
			EndPvp();
			return;
		}

		bool victory = winTeam == LocalTeam;
		Quest.EndGame(GameTime, victory);
		HeroStats stats = LocalHero.Stats;
		if (victory)
		{
			Statistics.WinMission(Profile.Instance.CurrentMission, GameTime, (int)stats.TotalMoney, Quest.Stars, Profile.Instance.MCoins, stats.KilledMobs, stats.KilledTurrets, stats.Deathes, Quest.TasksStates);
		}
		else
		{
			Statistics.LooseMission(Profile.Instance.CurrentMission, GameTime, (int)stats.TotalMoney, stats.KilledHeroes, stats.Deathes);
		}

		BriefingGUI.BriefingState = victory ? BriefingState.Victory : BriefingState.Defeat;
		BriefingGUI.Show();
	}

	/// <summary>
	/// The end of a PvP battle: each hero's results; the local player's rating change goes to the account server,
	/// its stars to the profile, and the report of the battle to the statistics.
	/// </summary>
	private void EndPvp()
	{
		ResultsGUI.SetActive(true);
		for (int i = 0; i < ResultPanels.Length; i++)
		{
			ResultPanels[i].gameObject.SetActive(i < Heroes.Length);
			if (i < Heroes.Length)
			{
				ResultPanels[i].Setup(Heroes[i]);
				ResultPanels[i].Show(false);
			}
		}
		if (LocalHero == null)
		{
			return;
		}

		bool victory = WinTeam == LocalHero.Team;
		if (victory)
		{
			Config.WinCount++;
		}
		else
		{
			Config.LooseCount++;
		}
		Profile.Instance.Stars += HeroStats.CalcReward(LocalHero, victory);
		Profile.Instance.Save();
		BelnotiaCommunication.UpdateRatingScore(LocalHero.Stats.CalcRating(LocalHero.Team, true), victory, OnRatingUpdated);

		var info = new PvpBattleInfo();
		info.MapID = DataBase.MissionPacks.ArenaConfig.MapID;
		info.WinTeam = WinTeam;
		info.Finished = true;
		info.GameTime = (int)GameTime;
		foreach (Hero hero in Heroes)
		{
			if (hero.Owner != null)
			{
				info.AddPlayer(hero);
			}
		}
		Statistics.EndPvpBattle(info);
	}

	/// <summary>
	/// The account server's new rating of the player is kept for the lobby (heroes unlocked by rating).
	/// </summary>
	private void OnRatingUpdated(BelnotiaErrorType result, int rating)
	{
		if (result == BelnotiaErrorType.Success)
		{
			PlayerPrefs.SetInt("PlayerRating", rating);
		}
	}

	/// <summary>
	/// Back to the lobby: the mission map after a mission, the main menu after a PvP battle.
	/// </summary>
	public void Finish()
	{
		PhotonNetwork.Disconnect();
		Config.SelectedDialog = Config.PVP ? DialogName.MainMenu : DialogName.Map;
		LoaderScene.LoadLevel("Lobby");
	}

	/// <summary>
	/// The same mission again, from its start.
	/// </summary>
	public void Replay()
	{
		PhotonNetwork.Disconnect();
		LoaderScene.LoadPveLevel(Profile.Instance.CurrentMission);
	}

	/// <summary>
	/// The player gives the mission up: it ends as a defeat, and the player goes back to the lobby.
	/// </summary>
	public void Capitulate()
	{
		if (GameState != GameState.End)
		{
			GameState = GameState.End;
			Quest.EndGame(GameTime, false);
		}
		Finish();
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
		if (GameState == GameState.Waiting)
		{
			if (IsServer && (AllPlayersLoaded() || GameTime >= Config.MaxLoadingTime))
			{
				BeginPvp();
			}
		}
		else if (Config.PVP && IsServer && GameTime >= DataBase.MissionPacks.ArenaConfig.MaxGameTime)
		{
			// Time is up with both bases standing: no team wins.
			EndGame(TeamType.Neutral);
			return;
		}
		if (IsServer && _Shops != null)
		{
			_Shops.Update(GameTime);
		}
		if (Quest != null)
		{
			Quest.Update(GameTime);
		}
		if (IsServer)
		{
			UpdateRespawns();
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

	/// <summary>
	/// A dead hero comes back at its start once its respawn time has run out.
	/// </summary>
	private void UpdateRespawns()
	{
		for (int i = 0; i < Heroes.Length; i++)
		{
			Hero hero = Heroes[i];
			if (hero == null || !hero.IsDead)
			{
				continue;
			}
			hero.RespawnTime -= Time.deltaTime;
			if (hero.RespawnTime <= 0f)
			{
				hero.NetView.RPC("RPC_Respawn", PhotonTargets.All);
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
