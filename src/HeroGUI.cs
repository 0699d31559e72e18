using UnityEngine;

/// <summary>
/// The battle HUD of the local hero.
/// </summary>
public class HeroGUI : MonoBehaviour
{
	public UIButton ShopBtn;

	private Hero _Hero;

	private void Start()
	{
		UIManager.instance.AddNonUIHitDelegate(OnNonUIHit);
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
