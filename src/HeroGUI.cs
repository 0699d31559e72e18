using UnityEngine;

/// <summary>
/// The battle HUD of the local hero.
/// </summary>
public class HeroGUI : MonoBehaviour
{
	public UIButton ShopBtn;
	public GameObject ShopPanel;
	public UIBattleShopButton[] ShopButtons;
	public UIButton PoseBtn;
	public UIButton AutoattackBtn;
	public UIButton RespawnBtn;
	public UIButton ZoomBtn;
	public UIButton TasksBtn;
	public UIItemButton AidKit;
	public UIButton AidKitBtn;
	public UIItemButton Grenade;
	public UIButton GrenadeBtn;
	public UIActiveSkillButton[] SkillButtons;
	public SpriteText Gold;
	public SpriteText Level;
	public UIProgressBar Experience;
	public SpriteText ExperienceText;
	public UIBuffAuraList Buffs;

	private Hero _Hero;
	private bool _GrenadeAimed;

	private void Start()
	{
		UIManager.instance.AddNonUIHitDelegate(OnNonUIHit);
		PoseBtn.OnClick += id => _Hero.OnPose();
		AutoattackBtn.OnClick += id => _Hero.OnAutoAttack();
		RespawnBtn.OnClick += OnRespawn;
		ZoomBtn.OnClick += id => Camera.main.GetComponent<BaseCamera2D>().ChangeZoom();
		AidKitBtn.OnClick += id => _Hero.UseItemOnSelf(SlotType.AidKit);
		GrenadeBtn.OnClick += id => _GrenadeAimed = !_Hero.Inventory[SlotType.Grenade].IsEmpty;
		ShopBtn.OnClick += id => ShowShop(!ShopPanel.activeSelf);
		TasksBtn.OnClick += OnTasks;
		TasksBtn.Hide(Config.PVP);
		for (int i = 0; i < ShopButtons.Length; i++)
		{
			ShopButtons[i].Button.ID = i;
			ShopButtons[i].Button.OnClick += OnBuy;
		}
		ShowShop(false);
	}

	/// <summary>
	/// The shop opens near the base only: one button for each item of the hero's shop, with its price.
	/// </summary>
	private void ShowShop(bool show)
	{
		show = show && _Hero != null && _Hero.NearBase && World.Instance.Shops != null && World.Instance.Shops.IsStarted;
		ShopPanel.SetActive(show);
		if (!show)
		{
			return;
		}
		ShopItem[] items = World.Instance.Shops.GetBattleShop(_Hero.NetView.viewID).ShopItems;
		for (int i = 0; i < ShopButtons.Length; i++)
		{
			ShopButtons[i].gameObject.SetActive(i < items.Length);
			if (i < items.Length)
			{
				ShopButtons[i].Hero = _Hero;
				ShopButtons[i].ShopItem = items[i];
				ShopButtons[i].UpdateData();
				ShopButtons[i].UpdatePrice((int)_Hero.Money);
			}
		}
	}

	/// <summary>
	/// The mission's task list with their states: the briefing in its in-battle layout, which pauses the battle until
	/// it is closed.
	/// </summary>
	private void OnTasks(int id)
	{
		gameObject.SetActive(false);
		World.Instance.BriefingGUI.BriefingState = BriefingState.InProgress;
		World.Instance.BriefingGUI.Show();
	}

	/// <summary>
	/// The server sells the item if the hero may have it and affords it.
	/// </summary>
	private void OnBuy(int id)
	{
		ShopItem item = ShopButtons[id].ShopItem;
		if (item == null || !ShopButtons[id].CanBeBought || _Hero.GetItemPrice(item.ItemName) > _Hero.Money)
		{
			return;
		}
		SoundManager.Play(SoundName.BuyItem);
		World.Instance.NetView.RPC("RPC_BuyItem", PhotonTargets.MasterClient, _Hero.NetView.viewID, item.ItemName);
		ShowShop(true);
	}

	private void Update()
	{
		if (_Hero == null)
		{
			return;
		}
		Gold.Text = ((int)_Hero.Money).ToString();
		Level.Text = _Hero.Level.ToString();
		string caption;
		Experience.Value = _Hero.GetLevelProgress(out caption);
		ExperienceText.Text = caption;
		RespawnBtn.Hide(!_Hero.IsDead);
		ShopBtn.controlIsEnabled = _Hero.NearBase;
		if (ShopPanel.activeSelf && !_Hero.NearBase)
		{
			ShowShop(false);
		}
		if (_Hero.IsDead)
		{
			RespawnBtn.Text = RespawnCost().ToString();
		}
	}

	private int RespawnCost()
	{
		return (int)DataBase.HeroCommonConfig.MCoinsRespawnCost.GetValue(_Hero.Level);
	}

	/// <summary>
	/// A dead hero comes back at once for coins (for gold where coins may not be spent), if it has them.
	/// </summary>
	private void OnRespawn(int id)
	{
		int cost = RespawnCost();
		if (!_Hero.IsDead)
		{
			return;
		}
		if (Config.CanUseMCoins)
		{
			if (Profile.Instance.MCoins < cost)
			{
				return;
			}
			Profile.Instance.MCoins -= cost;
			_Hero.NetView.RPC("RPC_RequestRespawn", PhotonTargets.MasterClient, cost, true);
		}
		else if (_Hero.Money >= cost)
		{
			_Hero.NetView.RPC("RPC_RequestRespawn", PhotonTargets.MasterClient, cost, false);
		}
	}

	private void OnDestroy()
	{
		if (UIManager.instance != null)
		{
			UIManager.instance.RemoveNonUIHitDelegate(OnNonUIHit);
		}
	}

	public void SetHero(Hero hero)
	{
		_Hero = hero;
		BaseCamera2D camera = Camera.main.GetComponent<BaseCamera2D>();
		if (camera != null)
		{
			camera.SetTarget(hero.TM);
		}
		_Hero.Skills.ActiveSkillsUpdatedEvent += UpdateSkills;
		UpdateSkills();
		_Hero.Buffs.OnAdded += Buffs.OnBuffAdded;
		_Hero.Buffs.OnRemoved += Buffs.OnBuffDeleted;
		_Hero.AuraAddedEvent += Buffs.OnAuraAdded;
		_Hero.AuraRemovedEvent += Buffs.OnAuraDeleted;
		AidKit.Slot = _Hero.Inventory[SlotType.AidKit] as UsableSlot;
		Grenade.Slot = _Hero.Inventory[SlotType.Grenade] as UsableSlot;
	}

	/// <summary>
	/// One button a skill that can be activated, in the hero's order; the others are hidden.
	/// </summary>
	private void UpdateSkills()
	{
		var skills = _Hero.Skills.ActiveSkills;
		for (int i = 0; i < SkillButtons.Length; i++)
		{
			SkillButtons[i].gameObject.SetActive(i < skills.Count);
			SkillButtons[i].Button.ID = i;
			SkillButtons[i].ActiveSkill = i < skills.Count ? skills[i] : null;
		}
	}

	/// <summary>
	/// A tap on the map, not on a control: a grenade made ready is thrown there; otherwise the local hero moves
	/// there, or attacks the enemy tapped.
	/// </summary>
	private void OnNonUIHit(POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || _Hero == null || World.Instance.Pause)
		{
			return;
		}
		if (_GrenadeAimed)
		{
			_GrenadeAimed = false;
			_Hero.UseItem(Camera.main.ScreenToWorldPoint(ptr.devicePos), SlotType.Grenade);
			return;
		}
		_Hero.OnTap(ptr.devicePos);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
