/*
 * Shows one battle-shop slot for a hero: the item picture, price and stock amount, plus a lock
 * with the required level when the hero's level is too low. Assigning ShopItem or Hero, the item's
 * own update event, Start and UpdateData all lead to OnItemUpdated. OnItemUpdated recomputes
 * CanBeBought, whose setter picks the background frame and the lock display. UpdatePrice is
 * separate and only colours the price text against a given amount of money.
 */
using UnityEngine;

public class UIBattleShopButton : MonoBehaviour
{
	#region Public Exposed To Editor
	public UIButton Button;
    public SpriteText AmountText;
    public SpriteText PriceText;
    public SpriteText RequiredLevelText;
    public PackedSprite Background;
    public PackedSprite Lock;
    public GameObject ItemPicturePrefab;
    #endregion Public Exposed To Editor

    #region Private Vars
    private Hero _Hero;
    private ShopItem _ShopItem;
    private ItemConfig _ItemConfig;
    private HeroItemConfig _HeroItemConfig;
    private bool _CanBeBought;
    PackedSprite _Picture;
    /// <summary>
    /// Picture tints: _DisabledColor is for items the hero can never use, and _NotDisabledColor is
    /// for items blocked only by level, inventory space or an identical garment already worn.
    /// </summary>
    private Color _DisabledColor = new Color(0, 0, 0, 0.25f);
    private Color _NotDisabledColor = new Color(1, 1, 1, 0.45f);
    #endregion Private Vars

    #region Static Vars
    private static Color RedColor = new Color(0.75f, 0.25f, 0.25f);
    private static Color BlockColor = new Color(0.47f, 0.5f, 0.53f);
    private static Color TransparentColor = new Color(1f, 1f, 1f, 0.3f);
    #endregion Static Vars

    #region Unity Events
	
	private void Awake()
	{
        GameObject item = Instantiate(ItemPicturePrefab) as GameObject;
        item.transform.parent = transform;
        item.transform.localPosition = new Vector3(0, 11, -0.3f);
        _Picture = item.GetComponent<PackedSprite>();
	}

    private void Start()
    {
        Background.PlayAnim(0);
        _Picture.PlayAnim(0);
        OnItemUpdated(_ShopItem);
    }

    #endregion Unity Funcs

    public void UpdateData()
    {
        OnItemUpdated(_ShopItem);
    }

    #region Public Properies
    public ItemConfig ItemConfig
    {
        get { return _ItemConfig; }
    }
    public HeroItemConfig HeroItemConfig
    {
        get { return _HeroItemConfig; }
    }

    public bool CanBeBought
    {
        get
        {
            return _CanBeBought;
        }

        private set
        {
            _CanBeBought = value;
            Background.SetCurFrame(_CanBeBought ? 0 : 1);

            // HeroItemConfig is set only together with a ShopItem, so ShopItem is non-null
            // whenever IsEmpty is read here. The lock and the required level replace the amount
            // only for a non-empty item that the hero's level is too low for.
            if (HeroItemConfig != null && _Hero != null && _Hero.Level < HeroItemConfig.RequiredLevel && !ShopItem.IsEmpty)
            {
                RequiredLevelText.Hide(false);
                AmountText.Hide(true);
                RequiredLevelText.Text = HeroItemConfig.RequiredLevel.ToString();
                Lock.Hide(false);
            }
            else
            {
                // Otherwise the amount shows only when a non-empty item and a hero are both
                // present.
                AmountText.Hide(ShopItem == null || ShopItem.IsEmpty || _Hero == null);
                RequiredLevelText.Hide(true);
                Lock.Hide(true);
            }
        }
    }
    public ShopItem ShopItem
    {
        get 
        { 
            return _ShopItem; 
        }
        set
        {
            // Assigning the same item again does nothing, so OnItemUpdated is never subscribed
            // twice.
            if (_ShopItem == value)
            {
                return;
            }

            if (_ShopItem != null)
            {
                _ShopItem.OnUpdated -= OnItemUpdated;
            }

            _ShopItem = value;

            if (_ShopItem != null)
            {
                _ShopItem.OnUpdated += OnItemUpdated;
                // Both config tables are looked up by the name from the item's config.
                _ItemConfig = DataBase.ItemConfigs[_ShopItem.Config.Name];
                _HeroItemConfig = DataBase.HeroItemConfigs[_ShopItem.Config.Name];
            }
            else
            {
                _ItemConfig = null;
                _HeroItemConfig = null;
            }

            OnItemUpdated(_ShopItem);
        }
    }

    public Hero Hero
    {
        set 
        {
            if (_Hero == value)
            {
                return;
            }

            _Hero = value;
            OnItemUpdated(_ShopItem);
        }
    }

    #endregion Public Properies

    #region Private Funcs

    private void OnItemUpdated(ShopItem shopItem)
    {
        // CanBeBought is set first because its setter may show the lock, which the disabled branch
        // below can hide again.
        CanBeBought = GetCanBeBought();
        bool isHero = ShopItem != null && _Hero != null;
        // The picture and the price need both an item and a hero, and are hidden for an empty
        // item.
        _Picture.Hide(!isHero || ShopItem.IsEmpty);
        PriceText.Hide(!isHero || ShopItem.IsEmpty);
        if (!_Picture.IsHidden())
        {
            // Example: a level 3 hero and an item requiring level 5 fail GetCanBeBought. If the
            // skills and hero type match, CanBeBoughtInPrinciplal still passes, so the picture
            // gets the half-transparent white tint and the lock stays shown.
            if (CanBeBought)
            {
                _Picture.SetColor(Color.white);
            }
            else if (CanBeBoughtInPrinciplal())
            {
                _Picture.SetColor(_NotDisabledColor);
            }
            else
            {
                Lock.Hide(true);
                RequiredLevelText.Hide(true);
                _Picture.SetColor(_DisabledColor);
            }
        }

        if (isHero)
        {
            PriceText.Text = _Hero.GetItemPrice(ShopItem.ItemName).ToString();
            AmountText.Text = ShopItem.Amount.ToString();
            AmountText.Hide(ShopItem.Config.Unlimited || ShopItem.IsEmpty);

            // The animation is named after the item config; if it is missing, only a warning is
            // logged and the previous picture stays.
            bool hasAnim = _Picture.GetAnim(ItemConfig.Name) != null;
            if (hasAnim)
            {
                _Picture.PlayAnim(ItemConfig.Name);
            }
            else
            {
                Debug.LogWarning("Picture " + ItemConfig.Name + " not found!");
            }
        }
    }

    public void UpdatePrice(int money)
    {
        if (ShopItem == null || _Hero == null)
        {
            return;
        }

        bool enoughMoney = true;
        // The hero's own Money is checked only when Config.CanUseMCoins is false.
        if (!Config.CanUseMCoins && _Hero.GetItemPrice(ShopItem.ItemName) > _Hero.Money)
        {
            enoughMoney = false;
        }
        // Grey if the hero cannot pay or the item is not buyable, white if the price fits money,
        // red otherwise. For a buyable item priced 40, money 50 gives white and money 30 gives
        // red.
        if(!enoughMoney)
        {
            PriceText.SetColor(BlockColor);
        }
        else if (!CanBeBought)
        {
            PriceText.SetColor(BlockColor);
        }
        else if (_Hero.GetItemPrice(ShopItem.ItemName) <= money)
        {
            PriceText.SetColor(Color.white);
        }
        else
        {
            PriceText.SetColor(RedColor);
        }
    }

    private bool CanBeBoughtInPrinciplal()
    {
        // Required skills missing from the hero's skill tree are skipped; a skill that is in the
        // tree must be learned to at least the required level, or the item is refused.
        for (int n = 0; n < HeroItemConfig.RequiredSkills.Length; ++n)
        {
            string skillName = HeroItemConfig.RequiredSkills[n].Type;
            if (!_Hero.Skills.HasInTree(skillName))
            {
                continue;
            }

            Rpg.Behavior.Skill skill = _Hero.Skills.GetSkill(skillName);
            if (skill == null || skill.Level < HeroItemConfig.RequiredSkills[n].Level)
            {
                return false;
            }
        }

        // An empty RequiredHero list allows every hero type; otherwise the hero's type must appear
        // in it.
        if (HeroItemConfig.RequiredHero.Length == 0)
        {
            return true;
        }

        for (int n = 0; n < HeroItemConfig.RequiredHero.Length; ++n)
        {
            if (HeroItemConfig.RequiredHero[n] == _Hero.HeroType)
            {
                return true;
            }
        }

        return false;
    }

    private bool GetCanBeBought()
    {
        if (ShopItem == null || ShopItem.IsEmpty || _Hero == null)
        {
            return false;
        }

        if (HeroItemConfig.RequiredLevel > _Hero.Level)
        {
            return false;
        }

        // Without auto-selling every item needs inventory space; with auto-selling only
        // consumables do.
        if (!DataBase.ShopBattleConfig.AutoSelling && !_Hero.Inventory.HasSpace(ItemConfig.Name))
        {
            return false;
        }

        if (DataBase.ShopBattleConfig.AutoSelling && HeroItemConfig.InventoryType == InventoryType.Consumable
            && !_Hero.Inventory.HasSpace(ItemConfig.Name))
        {
            return false;
        }

        InventorySlot slot = _Hero.Inventory[HeroItemConfig.SlotType];
        // A garment is refused when its slot already holds an item with the same name.
        if (HeroItemConfig.InventoryType == InventoryType.Garment && !slot.IsEmpty && slot.Item.Name == HeroItemConfig.Name)
        {
            return false;
        }

        return CanBeBoughtInPrinciplal();
    }

    #endregion Private Funcs
}
