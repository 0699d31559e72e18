using UnityEngine;

/// <summary>
/// The battle HUD of the local hero.
/// </summary>
public class HeroGUI : MonoBehaviour
{
	public UIButton ShopBtn;

	private Hero _Hero;

	public void SetHero(Hero hero)
	{
		_Hero = hero;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}
}
