using UnityEngine;

/// <summary>
/// Decides where a hero without a player goes: it pushes toward the enemy base and goes back to its own base
/// when its health runs low, where it heals with an aid kit it has or buys. The hero itself fights what it sees.
/// </summary>
public class HeroAI
{
	public enum AIState
	{
		Push,
		MoveToBase
	}

	/// <summary>Below this share of its health the hero goes back to its base.</summary>
	private const float RetreatHealth = 0.3f;

	private Hero _Hero;
	private bool _Active;
	private AIState _State;
	private Vector3 _Destination;

	/// <summary>
	/// A hero whose player left; it walks only once the battle runs if it was made while waiting.
	/// </summary>
	public HeroAI(Hero hero, bool startActive)
	{
		_Hero = hero;
		_Active = startActive;
	}

	/// <summary>
	/// A bot hero; it spends its skill points at once, one level a point, on the skills of its tree in tree
	/// order, each up to its maximum level.
	/// </summary>
	public HeroAI(Hero hero, int skillPoints)
		: this(hero, true)
	{
		HeroSkillsConfig tree = DataBase.HeroSkillsConfigs.Get(hero.HeroType);
		if (tree == null)
		{
			return;
		}
		var skills = (HeroSkillConfig[])tree.Skills.Clone();
		System.Array.Sort(skills, (a, b) => a.Index.CompareTo(b.Index));
		for (int i = 0; i < skills.Length && skillPoints > 0; i++)
		{
			int level = Mathf.Min(skills[i].MaxLevel, skillPoints);
			if (level > 0)
			{
				skillPoints -= level;
				hero.Skills.Add(skills[i].SkillID, level);
			}
		}
	}

	public AIState State
	{
		get { return _State; }
	}

	public void Update(float dt)
	{
		if (!_Active)
		{
			_Active = World.Instance.GameState == GameState.Game;
		}

		if (_State == AIState.Push && _Hero.RelativeHealth < RetreatHealth)
		{
			_State = AIState.MoveToBase;
		}
		else if (_State == AIState.MoveToBase && _Hero.NearBase && !_Hero.IsDead)
		{
			Heal();
			_State = AIState.Push;
		}
	}

	/// <summary>
	/// At the base: buys an aid kit from the battle shop when it has none and can afford one, and uses it.
	/// </summary>
	private void Heal()
	{
		if (_Hero.Inventory[SlotType.AidKit].IsEmpty && World.Instance.Shops != null && World.Instance.Shops.IsStarted)
		{
			BattleShop shop = World.Instance.Shops.GetBattleShop(_Hero.NetView.viewID);
			foreach (ShopItem item in shop.ShopItems)
			{
				if (!item.IsEmpty && DataBase.HeroItemConfigs[item.ItemName].SlotType == SlotType.AidKit)
				{
					World.Instance.RPC_BuyItem(_Hero.NetView.viewID, item.ItemName);
					break;
				}
			}
		}
		if (!_Hero.Inventory[SlotType.AidKit].IsEmpty)
		{
			_Hero.UseItemOnSelf(SlotType.AidKit);
		}
	}

	/// <summary>
	/// Heads for the enemy base, or for its own one in MoveToBase.
	/// </summary>
	public void Walk()
	{
		if (!_Active)
		{
			return;
		}

		TeamType team = _State == AIState.MoveToBase ? _Hero.Team : (_Hero.Team == TeamType.Blue ? TeamType.Red : TeamType.Blue);
		Basement basement = World.Instance.GetBasement(team);
		if (basement == null)
		{
			return;
		}

		Vector3 destination = basement.Position;
		if (_Hero.Action != ActionName.Move || destination != _Destination)
		{
			_Destination = destination;
			_Hero.MoveCommand(destination);
		}
	}
}
