using UnityEngine;

/// <summary>
/// The battle HUD of the local hero.
/// </summary>
public class HeroGUI : MonoBehaviour
{
	public UIButton ShopBtn;
	public UIButton PoseBtn;
	public UIButton AutoattackBtn;
	public UIActiveSkillButton[] SkillButtons;

	private Hero _Hero;

	private void Start()
	{
		UIManager.instance.AddNonUIHitDelegate(OnNonUIHit);
		PoseBtn.OnClick += id => _Hero.OnPose();
		AutoattackBtn.OnClick += id => _Hero.OnAutoAttack();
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
		_Hero.Skills.ActiveSkillsUpdatedEvent += UpdateSkills;
		UpdateSkills();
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
	/// A tap on the map, not on a control: the local hero moves there, or attacks the enemy tapped.
	/// </summary>
	private void OnNonUIHit(POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && _Hero != null && !World.Instance.Pause)
		{
			_Hero.OnTap(ptr.devicePos);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
