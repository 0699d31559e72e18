// The scenes and prefabs of the game, built in code (the engine's scene files are not here): each builder
// creates the objects a scene holds and sets only what the game's code cannot run without.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GamePlayer
{
	public static class Scenes
	{
		public const string First = "Start";

		/// <summary>Where the game's account server is: the player and the tests point it at the stand-in on this
		/// machine (the host name in the game's code is never called).</summary>
		public static string AccountServerHost = "127.0.0.1";
		public static int AccountServerPort;

		static readonly List<Component> _Added = new List<Component>();

		/// <summary>Whether this is the dedicated server's build (started with -batchmode): its start scene loads the
		/// console server's scene instead of the Loader.</summary>
		public static bool DedicatedServer;

		public static void Register()
		{
			Scene("Start", () =>
			{
				Add<StartSceneComponent>(new GameObject("Start")).SceneName = DedicatedServer ? "ConsoleServer" : "Loader";
			});

			// The dedicated server's scene: the lobby of the console server, which makes its room on the master.
			Scene("ConsoleServer", () =>
			{
				Add<ConsoleServerLobby>(new GameObject("ConsoleServerLobby"));
			});

			Scene("Loader", () =>
			{
				Add<UIManager>(new GameObject("UIManager"));
				var server = new GameObject("BelnotiaServer");
				Add<DontDestroyOnLoadBehaviour>(server);
				var belnotia = Add<Net.Core.BelnotiaServer>(server);
				belnotia.ServerName = AccountServerHost;
				belnotia.ServerPort = AccountServerPort;

				var loader = Add<Loader>(new GameObject("Loader"));
				loader.Materials = new List<Material>();
				loader.DefaultMaterials = new Material[0];
				loader.LoadingGUI = Add<LoadingGUI>(new GameObject("LoadingGUI"));
				loader.ParseNotification = Add<ParseNotifications>(new GameObject("ParseNotifications"));
				var box = Add<MessageBoxGUI>(new GameObject("MessageBoxGUI"));
				box.OkButton = Button(box, "OkButton", "OnOK");
				box.CloseButton = Button(box, "CloseButton", "OnClose");
				loader.MessageBoxGUI = box;
			});

			RegisterBattlePrefabs();
			RegisterLobbyPrefabs();

			Scene("Map1", BuildBattleMap);
			Scene("Map2", BuildBattleMap);
			// The PvP arena that a room starts (RPC_StartGame loads "World").
			Scene("World", BuildBattleMap);

			Scene("Lobby", () =>
			{
				Add<UIManager>(new GameObject("UIManager"));
				var camera = new GameObject("Camera");
				camera.tag = "MainCamera";
				Add<Camera>(camera);
				var api = Add<GameAPI>(new GameObject("GameAPI"));
				BuildMainMenu(api);

				var map = Dialog<MapDlg>(api, "MapDlg");
				map.MissionButtonPrefab = Prefab("GUI/Prefabs/MissionButton");
				Button(map, "CloseBtn", "OnClose");

				var bank = Dialog<BankDlg>(api, "BankDlg");
				bank.Pages = new[] { Child(bank, "MCoinsPage"), Child(bank, "EquipmentPage") };
				bank.Gold = Score(bank, "Gold");
				bank.Silver = Score(bank, "Silver");
				bank.ShopMCoinPrefab = Prefab("GUI/Prefabs/MCoinButton");
				bank.ShopItemButtonPrefab = Prefab("GUI/Prefabs/ShopItemButton");
				Button(bank, "MCoinsBtn", "OnMCoins");
				Button(bank, "EquipmentBtn", "OnEquipment");
				Button(bank, "CloseBtn", "OnClose");

				var options = Dialog<OptionsDlg>(api, "OptionsDlg");
				options.ContinueBtn = Button(options, "ContinueBtn", "OnClose");
				options.ResetBtn = Button(options, "ResetBtn", "OnReset");
				options.RadioBtn = Prefab("GUI/Prefabs/RadioBtn").GetComponent<UIRadioBtn>();

				var rating = Dialog<RaitingDlg>(api, "RaitingDlg");
				rating.UIRatingPanelPrefab = Prefab("GUI/Prefabs/RatingPanel");
				Button(rating, "CloseBtn", "OnClose");

				var authors = Dialog<AuthorsDlg>(api, "AuthorsDlg");
				Button(authors, "CloseBtn", "OnClose");
				Button(authors, "Cheat1", "OnCheat1");
				Button(authors, "Cheat2", "OnCheat2");

				var select = Dialog<SelectRoomDlg>(api, "SelectRoomDlg");
				select.RoomItemPrefab = Prefab("GUI/Prefabs/RoomItem");
				select.RoomNameInput = Add<UITextField>(Child(select, "RoomNameInput"));
				var sort = Child(select, "Sort");
				select.RoomNameSortBtn = Add<UIRadioBtn>(Child(sort, "RoomNameSortBtn"));
				select.PingSortBtn = Add<UIRadioBtn>(Child(sort, "PingSortBtn"));
				select.ReadySortBtn = Add<UIRadioBtn>(Child(sort, "ReadySortBtn"));
				select.PowerSortBtn = Add<UIRadioBtn>(Child(sort, "PowerSortBtn"));
				Button(select, "CloseBtn", "OnClose");

				BuildRoom(api, "RoomDlg");
				BuildRoom(api, "RandomRoomDlg");

				var confirmation = Dialog<ConfirmationDlg>(api, "ConfirmationDlg");
				confirmation.OkCaption = Text(Button(confirmation, "OkButton", "OnOK"), "OkCaption");
				confirmation.CancelCaption = Text(Button(confirmation, "CancelButton", "OnClose"), "CancelCaption");

				var message = Dialog<MessageDlg>(api, "MessageDlg");
				message.OkCaption = Text(Button(message, "OkButton", "OnClose"), "OkCaption");

				Dialog<WaitingResponseDlg>(api, "WaitingResponseDlg");

				var exchange = Dialog<ExchangeDlg>(api, "ExchangeDlg");
				Button(exchange, "OkButton", "OnOK");
				Button(exchange, "CancelButton", "OnClose");
			});
		}

		/// <summary>The battle's prefabs: the effect and caption pools and what PhotonNetwork.Instantiate makes.</summary>
		static void RegisterBattlePrefabs()
		{
			Prefab("Sounds/Prefabs/SoundManager", () =>
			{
				var go = new GameObject("SoundManager");
				Add<AudioSource>(go);
				var sounds = Add<SoundManager>(go);
				sounds.Clips = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
				sounds.Effects = new SoundEffectDesc[14];
				for (int i = 0; i < sounds.Effects.Length; i++)
				{
					var effect = Add<SoundEffect>(new GameObject("Sound" + i));
					effect.Clips = new[] { new AudioClip() };
					sounds.Effects[i] = new SoundEffectDesc { Name = (SoundEffectName)i, Prefab = effect.gameObject };
				}
				return go;
			});

			Prefab("World/Prefabs/CacheManager", () =>
			{
				var cache = Add<CacheManager>(new GameObject("CacheManager"));
				cache.EffectDescs = new EffectDesc[38];
				for (int i = 0; i < cache.EffectDescs.Length; i++)
				{
					var effect = new GameObject("Effect" + i);
					Add<ParticleSystem>(effect);
					Add<Renderer>(effect);
					cache.EffectDescs[i] = new EffectDesc { Name = (EffectName)i, Prefab = effect, Specials = new ParticleSystemDescription[0] };
				}
				var bar = Add<UIMapEntityBar>(new GameObject("UIMapUnitPanel"));
				bar.Layer = MapLayerName.UIMapEntity.ToString();
				cache.UIMapUnitPanelPrefab = bar.gameObject;
				cache.CommandEffectPrefabs = new GameObject[0];
				return cache.gameObject;
			});

			Prefab("World/Prefabs/CaptionEffectManager", () =>
			{
				var captions = Add<CaptionEffectManager>(new GameObject("CaptionEffectManager"));
				captions.Descs = new CaptionEffectDesc[6];
				for (int i = 0; i < captions.Descs.Length; i++)
				{
					var caption = Add<CaptionEffect>(new GameObject(((CaptionEffectName)i).ToString()));
					captions.Descs[i] = new CaptionEffectDesc { Name = (CaptionEffectName)i, Prefab = caption.gameObject };
				}
				return captions.gameObject;
			});

			Prefab(World.BonusPrefab, () =>
			{
				var go = new GameObject("Bonus");
				Add<SphereCollider>(go).isTrigger = true;
				var bonus = Add<Bonus>(go);
				bonus.NetView = Add<PhotonView>(go);
				return go;
			});

			Prefab(World.GrenadePrefab, () =>
			{
				var go = new GameObject("Grenade");
				Add<Rigidbody>(go).isKinematic = true;
				var grenade = Add<Grenade>(go);
				grenade.NetView = Add<PhotonView>(go);
				return go;
			});

			Prefab("World/Prefabs/TurretShield", () =>
			{
				var shield = new GameObject("ShieldEffect");
				Add<SpriteEffect>(shield).Sprite = Add<PackedSprite>(shield);
				return shield;
			});

			Prefab("World/Prefabs/Hero", () =>
			{
				var hero = Unit<Hero>("Hero", EntityType.Hero, 0.3f);
				Sprite<FireEffect>(hero, "SpriteFire");
				hero.DeathSpritePrefab = DeathSprite();
				var weaponZone = new GameObject("WeaponZone");
				Add<MeshFilter>(weaponZone);
				Add<MeshRenderer>(weaponZone);
				Add<WeaponZone>(weaponZone);
				hero.WeaponZonePrefab = weaponZone;
				return hero.gameObject;
			});

			Prefab("World/Prefabs/Mob", () =>
			{
				var mob = Unit<Mob>("Mob", EntityType.Mob, 0.25f);
				Sprite<FireEffect>(mob, "SpriteFire");
				mob.DeathSpritePrefab = DeathSprite();
				mob.HelmetSprites = Children<PackedSprite>(mob, "Helmet", 3);
				return mob.gameObject;
			});
		}

		/// <summary>The battle's driver as a battle scene holds it, with the input manager, the cameras, the move and
		/// target markers, the HUD, the briefing and the confirmation panel (both hidden until shown).</summary>
		public static World BuildWorld()
		{
			return Filled(() =>
			{
				Add<UIManager>(new GameObject("UIManager"));
				var camera = new GameObject("Camera");
				camera.tag = "MainCamera";
				// Above the map, looking down on all of it (±12.8 × ±9.6); it follows the local hero.
				camera.transform.position = new Vector3(0f, 99f, 0f);
				Add<Camera>(camera).orthographicSize = 9.6f;
				var fog = new GameObject("FogOfWar");
				fog.transform.SetParent(camera.transform, false);
				var fogOfWar = Add<FogOfWar>(fog);
				fogOfWar.CameraFOW = Add<Camera>(fog);
				fogOfWar.Modulate2x = new Material("Modulate2x");
				fogOfWar.ImageEffect = new Material("FogOfWar");
				Add<GameCamera2DNew>(camera).FOW = fogOfWar;
				Add<Camera>(new GameObject("CameraGUI"));
				var go = new GameObject("World");
				var world = Add<World>(go);
				world.NetView = Add<PhotonView>(go);
				world.Routes = new Route[0];
				Sprite<MoveEffect>(world, "MoveEffect");
				// The target marker's sprite plays its animation, so it shows whenever the marker is on.
				Sprite<TargetEffect>(world, "TargetEffect").GetComponent<PackedSprite>().animations = new[] { new UVAnimation() };
				world.HeroGUI = BuildHeroGUI();
				world.BriefingGUI = BuildBriefing();
				var confirm = new GameObject("ConfirmGUI");
				confirm.SetActive(false);
				world.ConfirmGUI = Add<ConfirmGUI>(confirm);
				var waiting = new GameObject("WaitingGUI");
				waiting.SetActive(false);
				world.WaitingGUI = Add<WaitingGUI>(waiting);
				BuildResults(world);
				return world;
			});
		}

		/// <summary>The battle HUD: the shop, pose and autoattack buttons and a button for each activatable skill.</summary>
		static HeroGUI BuildHeroGUI()
		{
			var gui = Add<HeroGUI>(new GameObject("HeroGUI"));
			// The HUD lies under the GUI camera, away from the map, so that its colliders are not on the battlefield.
			gui.transform.position = new Vector3(0f, 0f, -1000f);
			gui.AidKit = ItemButton(gui, "AidKit");
			gui.AidKitBtn = Button(gui.AidKit.gameObject, "Button", null);
			gui.Grenade = ItemButton(gui, "Grenade");
			gui.GrenadeBtn = Button(gui.Grenade.gameObject, "Button", null);
			gui.Buffs = Add<UIBuffAuraList>(Child(gui, "Buffs"));
			gui.Buffs.BuffItemPrefab = Prefab("GUI/Prefabs/BuffItem");
			gui.Buffs.AuraItemPrefab = Prefab("GUI/Prefabs/SkillPicture");
			gui.ShopPanel = Child(gui, "ShopPanel");
			gui.ShopPanel.SetActive(false);
			gui.ShopButtons = Children<UIBattleShopButton>(gui.ShopPanel.transform, "Item", BattleShopsGroup.ITEMS_COUNT);
			foreach (UIBattleShopButton item in gui.ShopButtons) item.ItemPicturePrefab = Prefab("GUI/Prefabs/SkillPicture");
			gui.SkillButtons = new UIActiveSkillButton[3];
			for (int i = 0; i < gui.SkillButtons.Length; i++)
			{
				var go = Child(gui, "SkillBtn" + i);
				go.SetActive(false);
				var skill = Add<UIActiveSkillButton>(go);
				var cooldown = Child(skill, "Cooldown");
				Add<Renderer>(cooldown);
				skill.Cooldown = Add<SimpleSprite>(cooldown);
				skill.SkillPicturePrefab = Prefab("GUI/Prefabs/SkillPicture");
				gui.SkillButtons[i] = skill;
			}
			return gui;
		}

		/// <summary>The results of a PvP battle, hidden until its end: a panel a hero and OK back to the lobby.</summary>
		static void BuildResults(World world)
		{
			world.ResultsGUI = new GameObject("ResultsGUI");
			world.ResultsGUI.SetActive(false);
			world.ResultPanels = Children<UIPlayerResultPanel>(world.ResultsGUI.transform, "Player", Config.MaxPlayers);
			foreach (UIPlayerResultPanel panel in world.ResultPanels)
			{
				panel.HeroIconPrefab = Prefab("GUI/Prefabs/SkillPicture");
				panel.ItemIconPrefab = Prefab("GUI/Prefabs/SkillPicture");
				panel.RedBack = Add<Renderer>(Child(panel, "RedBack")).gameObject;
				panel.BlueBack = Add<Renderer>(Child(panel, "BlueBack")).gameObject;
				panel.ItemPlaces = Children<PackedSprite>(panel, "Item", 6);
			}
			var ok = Add<UIButton>(Child(world.ResultsGUI, "OkBtn"));
			ok.scriptWithMethodToInvoke = world;
			ok.methodToInvoke = "Finish";
		}

		/// <summary>A slot of usable items on the HUD: its picture and how many it holds.</summary>
		static UIItemButton ItemButton(Component parent, string name)
		{
			var go = Child(parent, name);
			Add<SphereCollider>(go).isTrigger = true;
			go.layer = 5;
			var item = Add<UIItemButton>(go);
			item.ItemPicturePrefab = Prefab("GUI/Prefabs/SkillPicture");
			return item;
		}

		static BriefingGUI BuildBriefing()
		{
			var go = new GameObject("BriefingGUI");
			go.SetActive(false);
			var briefing = Add<BriefingGUI>(go);
			briefing.Medals = Children<UIBriefingMedal>(briefing, "Medal", 3);
			briefing.Tasks = Children<UITaskItem>(briefing, "Task", 3);
			briefing.ReplayBtn = Button(briefing, "ReplayBtn", "OnReplay");
			briefing.CapitulateBtn = Button(briefing, "CapitulateBtn", "OnCapitulate");
			briefing.BackButton = Button(briefing, "BackButton", "OnExit");
			briefing.GetRewardBtn = Button(go, "GetRewardBtn", null);
			briefing.BtnLabel = Text(briefing.GetRewardBtn, "BtnLabel");
			briefing.ReplayTask = Child(briefing, "ReplayTask");
			briefing.ReplayText = Text(briefing.ReplayTask, "ReplayText");
			briefing.ReplayReward = Text(briefing.ReplayTask, "ReplayReward");
			return briefing;
		}

		/// <summary>A mission's map: the two bases with their turret, lane spawners and the area where heroes heal,
		/// the field turrets, two lanes each way, the bonus spots, and the World with its panels.</summary>
		static void BuildBattleMap()
		{
			World world = BuildWorld();
			var routes = new List<Route>();
			foreach (TeamType team in new[] { TeamType.Blue, TeamType.Red })
			{
				float side = team == TeamType.Blue ? -1f : 1f;
				BuildBase(team, side);
				BuildTurret(team, TurretType.Top, new Vector3(side * 5f, 0f, 5f));
				BuildTurret(team, TurretType.Bottom, new Vector3(side * 5f, 0f, -5f));
				for (byte lane = 0; lane < 2; lane++)
				{
					float z = lane == 0 ? 1f : -1f;
					var route = Add<Route>(Child(world, team + "Route" + lane));
					route.Team = team;
					route.Lane = lane;
					foreach (Vector3 p in new[] { new Vector3(side * 9f, 0f, z * 4f), new Vector3(side * 6f, 0f, z * 6f), new Vector3(-side * 6f, 0f, z * 6f), new Vector3(-side * 10f, 0f, z * 2f), new Vector3(-side * 11f, 0f, 0f) })
					{
						var point = Add<Waypoint>(Child(route, "Waypoint"));
						point.transform.position = p;
					}
					routes.Add(route);
				}
			}
			world.Routes = routes.ToArray();

			var bonuses = Add<BonusManager>(new GameObject("BonusManager"));
			bonuses.Positions = new[] { Child(bonuses, "Spot0").transform, Child(bonuses, "Spot1").transform };
			bonuses.Positions[0].position = new Vector3(0f, 0f, 2.5f);
			bonuses.Positions[1].position = new Vector3(0f, 0f, -2.5f);
			bonuses.BonusPrefab = Prefab(World.BonusPrefab).GetComponent<Bonus>();
		}

		/// <summary>A team's base: its turret, a spawner for each lane and the area where its heroes are near it.</summary>
		static void BuildBase(TeamType team, float side)
		{
			Turret turret = BuildTurret(team, TurretType.Basement, new Vector3(side * 10.5f, 0f, 0f));
			var basement = Filled(() =>
			{
				var go = new GameObject(team + "Base");
				go.SetActive(false);
				go.transform.position = new Vector3(side * 11.5f, 0f, 0f);
				var b = Add<Basement>(go);
				b.Team = team;
				// A building: of the kinds of entities, a base is a turret (always seen, never a hero).
				b.Type = EntityType.Turret;
				b.Invulnerable = true;
				b.Turret = turret;
				b.NetView = Add<PhotonView>(go);
				b.VisibilityZone = SightZone(b);
				var trigger = Child(b, "Trigger");
				var area = Add<SphereCollider>(trigger);
				area.isTrigger = true;
				area.radius = 3f;
				b.Trigger = Add<ZoneTrigger>(trigger);
				b.Spawners = new[] { Add<Spawner>(Child(b, "Spawner0")), Add<Spawner>(Child(b, "Spawner1")) };
				b.Spawners[1].Lane = 1;
				return b;
			});
			basement.gameObject.SetActive(true);
		}

		/// <summary>A turret as a battle scene holds it: it stands still and turns its picture toward its targets.</summary>
		public static Turret BuildTurret(TeamType team, TurretType type, Vector3 position)
		{
			// Its fields are set before it wakes, as a scene file holds them.
			Turret turret = Filled(() =>
			{
				var t = Unit<Turret>("Turret" + type, EntityType.Turret, 0.5f, false);
				t.Team = team;
				t.TurretType = type;
				t.Stationary = true;
				t.transform.position = position;
				Sprite<FireEffect>(t, "SpriteFire");
				t.ShieldEffectPrefab = (GameObject)Resources.Load("World/Prefabs/TurretShield");
				return t;
			});
			turret.gameObject.SetActive(true);
			return turret;
		}

		/// <summary>A unit as its prefab holds it: view, body collider, navigation, its sight zone and the GUI
		/// collider that a tap finds (layer 5).</summary>
		static T Unit<T>(string name, EntityType type, float radius, bool active = true) where T : Entity
		{
			var go = new GameObject(name);
			go.SetActive(active);
			Add<SphereCollider>(go).radius = radius;
			if (typeof(MovableUnit).IsAssignableFrom(typeof(T)))
			{
				Add<NavMeshAgent>(go);
				Add<NavMeshObstacle>(go);
			}
			var unit = Add<T>(go);
			unit.Type = type;
			unit.ColliderRadius = radius;
			unit.NetView = Add<PhotonView>(go);
			unit.VisibilityZone = SightZone(unit);
			var gui = new GameObject("GUICollider");
			gui.layer = 5;
			gui.transform.SetParent(go.transform, false);
			var guiCollider = Add<SphereCollider>(gui);
			guiCollider.radius = radius;
			guiCollider.isTrigger = true;
			unit.GUICollider = guiCollider;
			return unit;
		}

		/// <summary>The zone an entity sees within, drawn by a mesh.</summary>
		static VisibilityZone SightZone(Entity entity)
		{
			var zone = Child(entity, "VisibilityZone");
			Add<MeshFilter>(zone);
			Add<MeshRenderer>(zone);
			return Add<VisibilityZone>(zone);
		}

		/// <summary>A child sprite carrying a sprite effect, set on the owner's field of that name.</summary>
		static T Sprite<T>(Component owner, string field) where T : Component
		{
			var go = new GameObject(field);
			go.transform.SetParent(owner.transform, false);
			Add<PackedSprite>(go);
			T effect = Add<T>(go);
			owner.GetType().GetField(field).SetValue(owner, effect);
			return effect;
		}

		static T[] Children<T>(Component owner, string name, int count) where T : Component
		{
			var result = new T[count];
			for (int i = 0; i < count; i++)
			{
				var go = new GameObject(name + i);
				go.transform.SetParent(owner.transform, false);
				result[i] = Add<T>(go);
			}
			return result;
		}

		static GameObject DeathSprite()
		{
			var death = Add<DeathEffect>(new GameObject("DeathSprite"));
			death.Helmets = Children<PackedSprite>(death, "Helmet", 3);
			return death.gameObject;
		}

		/// <summary>Registers a prefab built in code; like a scene, its still-null fields get blank children.</summary>
		static void Prefab(string path, Func<GameObject> build)
		{
			Engine.RegisterPrefab(path, () => Filled(build));
		}

		/// <summary>Builds objects apart from the scene being built, then gives their still-null fields blanks.</summary>
		static T Filled<T>(Func<T> build)
		{
			var outer = new List<Component>(_Added);
			_Added.Clear();
			T result = build();
			FillBlanks();
			_Added.Clear();
			_Added.AddRange(outer);
			return result;
		}

		static void BuildMainMenu(GameAPI api)
		{
			var menu = Dialog<MainMenuDlg>(api, "MainMenuDlg");
			menu.NextHero = Button(menu, "NextHero", "OnNextHero");
			menu.PrevHero = Button(menu, "PrevHero", "OnPrevHero");
			menu.PlayPveBtn = Button(menu, "PlayPveBtn", "OnPlay");
			menu.PlayPvpBtn = Button(menu, "PlayPvpBtn", "OnMultiplayer");
			Button(menu, "CoinsBtn", "OnCoins");
			Button(menu, "ShopBtn", "OnShop");
			Button(menu, "OptionsBtn", "OnOptions");
			Button(menu, "RatingsBtn", "OnRatings");

			var list = Add<UIScrollList>(Child(menu, "HeroScrollList"));
			menu.HeroScrollList = list;
			menu.HeroPrefabs = new GameObject[Config.AvailableHeroes.Length];
			for (int i = 0; i < Config.AvailableHeroes.Length; i++)
			{
				var item = Child(list, Config.AvailableHeroes[i].ToString());
				Add<UIListItemContainer>(item);
				var hero = Add<UIHeroListItem>(item);
				hero.heroType = Config.AvailableHeroes[i];
				hero.mainMenuDlg = menu;
				menu.HeroPrefabs[i] = item;
			}

			var parameters = Child(menu, "Parameters");
			var types = new[] { ParameterType.HealthMax, ParameterType.ArmorPhysical, ParameterType.DamagePhysical, ParameterType.AttackSpeed, ParameterType.Speed };
			menu.Parameters = new UIParameterProgress[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				menu.Parameters[i] = Add<UIParameterProgress>(Child(parameters, types[i].ToString()));
				menu.Parameters[i].Type = types[i];
				menu.Parameters[i].Format = "0.##";
			}

			var pageButtons = Child(menu, "PageBtns");
			menu.PageBtns = new[] { Radio(pageButtons, "SkillsBtn", menu, "OnSkills"), Radio(pageButtons, "ChatBtn", menu, "OnChat"), Radio(pageButtons, "NewsBtn", menu, "OnNews") };
			menu.PageBtns[0].Value = true;

			var left = Child(menu, "LeftPanel");
			var skills = Child(left, "SkillsPanel");
			for (int i = 1; i <= 12; i++)
			{
				var skill = Add<UISkillButton>(Child(skills, "SkillBtn" + i));
				skill.Button = Button(skill, "Button", null);
				skill.Button.scriptWithMethodToInvoke = menu;
			}
			var arrows = Child(skills, "Arrows");
			foreach (HeroType hero in Config.AvailableHeroes) Child(arrows, hero.ToString());
			menu.UpBtn = Button(left, "UpBtn", null);
			menu.UpBtn.scriptWithMethodToInvoke = menu;
			menu.UpBtn.methodToInvoke = "OnUp";
			var reset = Button(left, "ResetBtn", null);
			reset.scriptWithMethodToInvoke = menu;
			reset.methodToInvoke = "OnReset";

			var chat = Child(menu, "ChatPage");
			menu.ChatScrollList = Add<UIScrollList>(Child(chat, "ChatScrollList"));
			menu.ChatPanelPrefab = Prefab("GUI/Prefabs/ChatPanel");
			menu.ChatInput = Add<UITextField>(Child(chat, "ChatInput"));
			menu.ChatInput.scriptWithMethodToInvoke = menu;
			menu.ChatInput.methodToInvoke = "OnEnterInInput";
			menu.ChatSendButton = Button(chat, "ChatSendButton", null);
			menu.ChatSendButton.scriptWithMethodToInvoke = menu;
			menu.ChatSendButton.methodToInvoke = "OnSendChatMessage";
			menu.ChatError = Text(chat, "ChatError");

			var news = Child(menu, "NewsPage");
			menu.NewsScrollList = Add<UIScrollList>(Child(news, "NewsScrollList"));
			menu.NewsPanelPrefab = Prefab("GUI/Prefabs/NewsPanel");
			menu.Pages = new[] { left, chat, news };
		}

		static void BuildRoom(GameAPI api, string name)
		{
			var room = Dialog<RoomDlg>(api, name);
			room.NetView = Add<PhotonView>(room.gameObject);
			room.ChatMessageItemPrefab = Prefab("GUI/Prefabs/ChatMessage");
			room.ChatInput = Add<UITextField>(Child(room, "ChatInput"));
			room.ChatInput.scriptWithMethodToInvoke = room;
			room.ChatInput.methodToInvoke = "OnEnterInInput";
			room.BackBtn = Button(room, "BackBtn", "OnClose");
			room.HeroPanelsLeft = Children<UIRoomHeroPanel>(room, "BlueSlot", 3);
			room.HeroPanelsRight = Children<UIRoomHeroPanel>(room, "RedSlot", 3);
			room.HeroButtons = Children<UIRoomHeroBtn>(room, "HeroBtn", Config.AvailableHeroes.Length + 1);
		}

		static T Dialog<T>(GameAPI api, string name) where T : Dialog
		{
			return Add<T>(Child(api, name));
		}

		static GameObject Child(Component parent, string name)
		{
			return Child(parent.gameObject, name);
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static SpriteText Text(Component parent, string name)
		{
			return Add<SpriteText>(Child(parent, name));
		}

		static SpriteText Text(GameObject parent, string name)
		{
			return Add<SpriteText>(Child(parent, name));
		}

		static UIButton Button(GameObject parent, string name, string method)
		{
			var button = Add<UIButton>(Child(parent, name));
			button.methodToInvoke = method;
			return button;
		}

		static UIRadioBtn Radio(GameObject parent, string name, MonoBehaviour owner, string method)
		{
			var radio = Add<UIRadioBtn>(Child(parent, name));
			radio.scriptWithMethodToInvoke = owner;
			radio.methodToInvoke = method;
			return radio;
		}

		/// <summary>A number that counts to its value, on its own text.</summary>
		static UIScoreText Score(Component parent, string name)
		{
			var go = Child(parent, name);
			Add<SpriteText>(go);
			var score = Add<UIScoreText>(go);
			score.Delay = 0.5f;
			return score;
		}

		/// <summary>A prefab registered under the path, as a scene's field holds it.</summary>
		static GameObject Prefab(string path)
		{
			return (GameObject)Resources.Load(path);
		}

		/// <summary>The lobby's prefabs: its list rows and the tutorial tooltip.</summary>
		static void RegisterLobbyPrefabs()
		{
			Prefab("GUI/TutorialGUI", () =>
			{
				var tutorial = Add<TutorialGUI>(new GameObject("TutorialGUI"));
				return tutorial.gameObject;
			});
			Prefab("GUI/Prefabs/SkillPicture", () => Add<PackedSprite>(new GameObject("SkillPicture")).gameObject);
			Prefab("GUI/Prefabs/BuffItem", () =>
			{
				var buff = Add<UIBuffItem>(new GameObject("BuffItem"));
				var cooldown = Child(buff, "Cooldown");
				Add<Renderer>(cooldown);
				buff.Cooldown = Add<SimpleSprite>(cooldown);
				return buff.gameObject;
			});
			Prefab("GUI/Prefabs/MissionButton", () => Add<UIMissionButton>(new GameObject("MissionButton")).gameObject);
			Prefab("GUI/Prefabs/MCoinButton", () =>
			{
				var coins = Add<UIMCoinButton>(new GameObject("MCoinButton"));
				coins.SpetialEffect = new GameObject[0];
				return coins.gameObject;
			});
			Prefab("GUI/Prefabs/ShopItemButton", () => Add<UIShopItemButton>(new GameObject("ShopItemButton")).gameObject);
			Prefab("GUI/Prefabs/RadioBtn", () => Add<UIRadioBtn>(new GameObject("RadioBtn")).gameObject);
			Prefab("GUI/Prefabs/RatingPanel", () => Row<UIRatingPanel>("RatingPanel"));
			Prefab("GUI/Prefabs/RoomItem", () => Row<UIRoomItemButton>("RoomItem"));
			Prefab("GUI/Prefabs/ChatPanel", () => Row<UIChatPanel>("ChatPanel"));
			Prefab("GUI/Prefabs/NewsPanel", () => Row<UINewsPanel>("NewsPanel"));
			Prefab("GUI/Prefabs/ChatMessage", () =>
			{
				var row = new GameObject("ChatMessage");
				Add<UIListItemContainer>(row);
				Text(row, "Text");
				return row;
			});
		}

		/// <summary>A row of a scroll list carrying the component that fills it.</summary>
		static GameObject Row<T>(string name) where T : Component
		{
			var row = new GameObject(name);
			Add<UIListItemContainer>(row);
			Add<T>(row);
			return row;
		}

		static void Scene(string name, Action build)
		{
			Engine.RegisterScene(name, () =>
			{
				_Added.Clear();
				build();
				FillBlanks();
			});
		}

		/// <summary>Adds a component the way a scene file holds it: once the builder is done, each public field of
		/// a Component or GameObject type that is still null gets a blank child object of the field's name.</summary>
		public static T Add<T>(GameObject go) where T : Component
		{
			T c = go.AddComponent<T>();
			_Added.Add(c);
			return c;
		}

		/// <summary>A button child of the component that calls its method of that name when pressed.</summary>
		static UIButton Button(MonoBehaviour owner, string name, string method)
		{
			var go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			var button = Add<UIButton>(go);
			button.scriptWithMethodToInvoke = owner;
			button.methodToInvoke = method;
			return button;
		}

		static void FillBlanks()
		{
			for (int i = 0; i < _Added.Count && i < 1000; i++)
			{
				Component c = _Added[i];
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(HideInInspector), false) || f.GetValue(c) as UnityEngine.Object != null) continue;
					bool isObject = f.FieldType == typeof(GameObject);
					if (!isObject && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
					var child = new GameObject(f.Name);
					child.transform.SetParent(c.transform, false);
					if (isObject) { f.SetValue(c, child); continue; }
					Component blank = f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType);
					if (!(blank is Transform)) _Added.Add(blank);
					f.SetValue(c, blank);
				}
			}
		}
	}
}
