using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point of a base where the team's mobs come out onto one lane. On the server it sends the waves of the
/// team's barrack config: the first after FirstWaveTime, each next one the wave's Time later (the last wave
/// repeats), its mobs one by one at the wave's spawn interval. A wave whose required hero level no hero of the
/// team has reached yet is replaced by the last earlier one that is allowed.
/// </summary>
public class Spawner : MonoBehaviour
{
	public const string MobPrefab = "World/Prefabs/Mob";

	public byte Lane;

	private TeamType _Team;
	private BarrackConfig _Config;
	private byte _Level;
	private float _Difficulty;
	private int _Wave;
	private float _WaveTimer;
	private float _MobTimer;
	private BarrackWaveConfig _Current;
	private readonly Queue<string> _Mobs = new Queue<string>();

	private void Start()
	{
		if (!World.IsServer)
		{
			enabled = false;
			return;
		}

		_Team = GetComponentInParent<Basement>().Team;
		if (Config.PVP)
		{
			ArenaConfig arena = DataBase.MissionPacks.ArenaConfig;
			_Config = arena.Config.Get(_Team);
			_Level = (byte)Mathf.Max(1, _Team == TeamType.Blue ? arena.BlueTurretLevel : arena.RedTurretLevel);
			_Difficulty = 1f;
		}
		else
		{
			MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(Profile.Instance.CurrentMission);
			_Config = mission.Config.Get(_Team);
			_Level = (byte)Mathf.Max(1, _Team == TeamType.Blue ? mission.BlueTurretLevel : mission.RedTurretLevel);
			_Difficulty = _Team == TeamType.Blue ? mission.BlueMobDifficulty : mission.RedMobDifficulty;
		}
		_WaveTimer = _Config.FirstWaveTime;
		World.Instance.OnEndGame += OnEndGame;
	}

	private void OnEndGame()
	{
		enabled = false;
	}

	private void Update()
	{
		if (World.Instance.Pause || World.Instance.GameState != GameState.Game)
		{
			return;
		}

		_WaveTimer -= Time.deltaTime;
		if (_WaveTimer <= 0f)
		{
			_Current = NextWave();
			_WaveTimer += _Current.Time;
			for (int i = 0; i < _Current.Mobs.Length; i++)
			{
				_Mobs.Enqueue(_Current.Mobs[i]);
			}
		}

		if (_Mobs.Count > 0)
		{
			_MobTimer -= Time.deltaTime;
			if (_MobTimer <= 0f)
			{
				_MobTimer = Random.Range(_Current.SpawnInterval.Min, _Current.SpawnInterval.Max);
				PhotonNetwork.Instantiate(MobPrefab, transform.position, transform.rotation, 0,
					new object[] { _Mobs.Dequeue(), (byte)_Team, Lane, (byte)_Team, _Level, _Difficulty });
			}
		}
	}

	private BarrackWaveConfig NextWave()
	{
		int level = 0;
		foreach (Hero hero in World.Instance.Heroes)
		{
			if (hero != null && hero.Team == _Team)
			{
				level = Mathf.Max(level, hero.Level);
			}
		}

		int index = Mathf.Min(_Wave, _Config.Waves.Length - 1);
		_Wave++;
		while (index > 0 && _Config.Get(index).RequiredHeroLevel > level)
		{
			index--;
		}
		return _Config.Get(index);
	}
}
