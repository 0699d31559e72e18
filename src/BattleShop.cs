/// <summary>
/// Holds one shop's item list and answers stock and purchase questions against it. SetData swaps in
/// a new list and then raises OnContentUpdated so listeners read the new contents. Stop clears the
/// list. SellItem finds an item by name through GetItem and lowers its Amount unless its config is
/// unlimited. CanByItem checks inventory space first, then CanByItemIfHasSpace applies the slot,
/// level, skill and hero-type rules in that order and returns false at the first rule that fails.
/// </summary>
public class BattleShop
{
    private ShopItem[] _ShopItems;

    public System.Action OnContentUpdated;
		
	public void Stop() 
	{
        _ShopItems = null;
	}

	public ShopItem[] ShopItems 
	{
		get { return _ShopItems; }		
	}

	public void SetData(ShopItem[] list)
	{
		_ShopItems = list;

        if (OnContentUpdated != null)
            OnContentUpdated();
	}

	public bool HasItem(string itemId)
	{
		for (int i = 0; i < _ShopItems.Length; i++)
		{
			ShopItem item = _ShopItems[i];
			if (item.ItemName == itemId)
			{
				// The first entry with a matching name decides the answer; later entries with the
				// same name are not looked at.
				return !item.IsEmpty;
			}
		}
		return false;
	}

	public ShopItem GetItem(string itemId)
	{
		for (int i = 0; i < _ShopItems.Length; i++)
		{
			if (_ShopItems[i].ItemName == itemId)
			{
				return _ShopItems[i];
			}
		}
		return null;
	}

	public void SellItem(string itemId)
	{
		ShopItem item = GetItem(itemId);
		if (!item.Config.Unlimited)
		{
			item.Amount--;
		}
	}

    public static bool CanByItem(string itemID, Hero hero)
    {
		if (!hero.Inventory.HasSpace(itemID)) return false;

		return CanByItemIfHasSpace(itemID, hero);
    }

	public static bool CanByItemIfHasSpace(string itemID, Hero hero)
	{
		HeroItemConfig item = DataBase.HeroItemConfigs[itemID];
		InventorySlot slot = hero.Inventory[item.SlotType];
		// A non-consumable item already held in its slot blocks a second purchase, but a
		// consumable of the same name stays buyable.
		if (!slot.IsEmpty && slot.Item.Name == itemID && !ItemHelper.IsInventoryType(item.SlotType, InventoryType.Consumable))
		{
			return false;
		}

		if (item.RequiredLevel > hero.Level)
		{
			return false;
		}

		if (item.RequiredSkills.Length > 0)
		{
			for (int k = 0; k < item.RequiredSkills.Length; k++)
			{
				RequiredSkillConfig s = item.RequiredSkills[k];
				// A required skill that is not in the hero's tree is skipped, so it never blocks
				// the purchase.
				if (!hero.Skills.HasInTree(s.Type))
				{
					continue;
				}

				var skill = hero.Skills.GetSkill(s.Type);
				if (skill == null || skill.Level < s.Level)
				{
					return false;
				}
			}
		}

		// An empty hero list lets any hero type buy the item.
		if (item.RequiredHero.Length == 0)
		{
			return true;
		}

		for (int i = 0; i < item.RequiredHero.Length; i++)
		{
			if (item.RequiredHero[i] == hero.HeroType)
			{
				return true;
			}
		}

		return false;
	}	

}
