/*
 * Shares one generated item list among battle shops and regenerates it on a game-time countdown.
 * The constructor builds one shop, two shops or one shop per hero, and maps each hero's network
 * view ID to its shop. Start seeds Random and calls Generate. Generate moves the timer forward by
 * the refresh delay and builds items for the heroes' average level. It then gives each shop its
 * own cloned copy through SetData and sends the list and reset time to the other clients over RPC.
 * Update counts the timer down by game-time deltas and calls Generate once the timer reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;


public class BattleShopsGroup
{
	public const int ITEMS_COUNT = 20;

	private float _Timer;
	private float _lastTimeStamp;
	private float _lastShopResetTime;
	private bool _Started;

	private Dictionary<int, BattleShop> _ShopsByHero;

    private BattleShop[] _Shops;

	public BattleShopsGroup(BattleShopType type)
	{
		_Started = false;
		_ShopsByHero = new Dictionary<int, BattleShop>();
		Hero[] heroes = World.Instance.Heroes;
		int count = heroes.Length;

		switch (type)
		{
			case BattleShopType.OneForAll:
				_Shops = new BattleShop[1];
				_Shops[0] = new BattleShop();

                for (int i = 0; i < count; i++)
                {
					if (heroes[i] != null)
					{
						_ShopsByHero[heroes[i].NetView.viewID] = _Shops[0];
					}
                }
				break;
			case BattleShopType.OneForTeam:
				_Shops = new BattleShop[2];
				_Shops[0] = new BattleShop();
				_Shops[1] = new BattleShop();

				for (int i = 0; i < count; i++)
				{
					if (heroes[i] != null)
					{
						// The team value minus one picks the shop, so a hero whose team value is 1
						// gets shop 0.
						_ShopsByHero[heroes[i].NetView.viewID] = _Shops[ShopByTeam(heroes[i])];
					}
				}
				break;
			case BattleShopType.OneForHero:
				// A null hero slot still gets a shop here, which keeps shop index equal to hero
				// index, but it gets no map entry.
				_Shops = new BattleShop[count];

				for (int i = 0; i < count; i++)
				{
					_Shops[i] = new BattleShop();
					if (heroes[i] != null)
					{
						_ShopsByHero[heroes[i].NetView.viewID] = _Shops[i];
					}
				}
				break;
			default:
			    break;
		}
	}

	private static int ShopByTeam(Hero hero)
	{
		return (int)hero.Team - 1;
	}
	
	public BattleShop GetBattleShop(int viewId) 
	{
		// The dictionary indexer throws KeyNotFoundException for a view ID that had no hero when
		// the group was built.
		return _ShopsByHero[viewId];
	}

	public void Start() 
	{
		if (_Started)
		{
			Debug.LogError("Shops already started!");
			return;
		}

		_lastTimeStamp = 0;
		_lastShopResetTime = 0;
		_Started = true;

		// The seed is real time since startup multiplied by 10000, so 1.2345 seconds gives a seed
		// of 12345.
		Random.seed = (int) (10000f * Time.realtimeSinceStartup);
        Generate();
	}

    public void Generate()
    {        
        _lastShopResetTime = _lastTimeStamp;
		// Adding rather than assigning keeps any overshoot: a timer at -0.3 with a delay of 30
		// becomes 29.7.
		_Timer += DataBase.ShopBattleConfig.Generator.RefrashDelay;
		
		int shopLevel = GetShopLevel();		
		ShopItem[] shopItems = DataBase.ShopBattleConfig.GenerateShop(ITEMS_COUNT, shopLevel);
		
        SetData(_lastShopResetTime, shopItems);
        
        World.Instance.NetView.RPC("RPC_ShopUpdatedContent", PhotonTargets.Others, _lastShopResetTime, XML.SerializeToString(shopItems) );
    }

	public void SetData(float updateTime, ShopItem[] list)
	{
		_lastShopResetTime = updateTime;
		for (int i = 0; i < _Shops.Length; i++)
		{
			// Each shop gets its own clones, so selling from one shop lowers Amount only in that
			// shop's list.
			ShopItem[] clone = new ShopItem[list.Length];
			for (int j = 0; j < clone.Length; j++)
			{
				clone[j] = list[j].Clone();
			}
			_Shops[i].SetData(clone);
		}
	}

	public void Update(float gameTime) 
	{
		if (!_Started)
		{
			return;
		}
		
		float curTime = gameTime;
		float delta = curTime - _lastTimeStamp;

		_lastTimeStamp = curTime;
		// The stamp is stored before the zero-delta return, so the next delta is always measured
		// from this call.
		_Timer -= delta;

        // A repeated time stamp does nothing, even when the timer is already at or below zero.
        if (delta == 0)
        {
            return;
        }

		if (_Timer <= 0)
		{
		    Generate();
		}
	}
	
	public void Stop() 
	{
		if (!_Started)
		{
			Debug.LogError("Shops already stopped!");
			return;
		}

		_lastTimeStamp = 0;
		_Started = false;

		for (int i = 0; i < _Shops.Length; i++)
		{
            _Shops[i].Stop();
		}
	}


	private int GetShopLevel()
	{
		Hero[] heroes = World.Instance.Heroes;
		if (heroes == null)
		{
			return 1;
		}

		int count = 0;
		int totalLevel = 0;
		for (int i = 0; i < heroes.Length; i++)
		{
			if (heroes[i] != null)
			{
				totalLevel += heroes[i].Level;
				count++;
			}
		}

		if (count < 1)
		{
			return 1; 
		}

		// Integer division truncates the average: hero levels 3 and 4 give a shop level of 3.
		return totalLevel / count;
	}

	public float Timer
	{
		get { return _Timer; }
	}

	public float LastTimeStamp 
	{
		get { return _lastTimeStamp; }
	}

	public float LastShopResetTime 
	{
		get { return _lastShopResetTime; }
	}

	public bool IsStarted 
	{
		get { return _Started; }
	}
	
}
