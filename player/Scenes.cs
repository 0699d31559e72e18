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

		public static void Register()
		{
			Scene("Start", () =>
			{
				Add<StartSceneComponent>(new GameObject("Start")).SceneName = "Loader";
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

		/// <summary>The battle's driver as a battle scene holds it, with the move and target markers and the HUD.</summary>
		public static World BuildWorld()
		{
			return Filled(() =>
			{
				var go = new GameObject("World");
				var world = Add<World>(go);
				world.NetView = Add<PhotonView>(go);
				world.Routes = new Route[0];
				Sprite<MoveEffect>(world, "MoveEffect");
				Sprite<TargetEffect>(world, "TargetEffect");
				return world;
			});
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
			var zone = new GameObject("VisibilityZone");
			zone.transform.SetParent(go.transform, false);
			Add<MeshFilter>(zone);
			Add<MeshRenderer>(zone);
			unit.VisibilityZone = Add<VisibilityZone>(zone);
			var gui = new GameObject("GUICollider");
			gui.layer = 5;
			gui.transform.SetParent(go.transform, false);
			var guiCollider = Add<SphereCollider>(gui);
			guiCollider.radius = radius;
			guiCollider.isTrigger = true;
			unit.GUICollider = guiCollider;
			return unit;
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
					if (f.IsInitOnly || f.GetValue(c) as UnityEngine.Object != null) continue;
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
