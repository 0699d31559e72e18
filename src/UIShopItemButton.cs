using UnityEngine;

/// <summary>
/// An item of the metagame shop sold for stars: its picture and price.
/// </summary>
public class UIShopItemButton : MonoBehaviour
{
	public UIButton Button;
	public PackedSprite Picture;
	public SpriteText Price;

	private ShopMetagameItemConfig _Config;

	public ShopMetagameItemConfig Config
	{
		get { return _Config; }
	}

	public void Setup(ShopMetagameItemConfig config)
	{
		_Config = config;
		Picture.PlayAnim(config.ID);
		Price.Text = config.Price.ToString();
	}
}
