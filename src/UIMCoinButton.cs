/*
 * Shows one coin pack in the bank: icon, badges, coin amount with bonus, and a price that switches
 * from the config value to the store price once UpdatePrice finds this pack's product.
 */
using Billing;
using UnityEngine;

public class UIMCoinButton : MonoBehaviour
{
	#region Public Exposed To Editor
	public UIButton Button;
    public PackedSprite Icon;
    public PackedSprite IconAds;
    public PackedSprite IconPopular;
    public GameObject[] SpetialEffect;

    public SpriteText TextPopular;
    public SpriteText Stars;
    public SpriteText Price;
    #endregion Public Exposed To Editor

    #region Private Vars
    private InAppConfig _Config;
    private ProductInfo _Info;
    #endregion Private Vars

    #region Public Funcs
    public void Setup(int index, InAppConfig cfg)
    {
        _Config = cfg;
        TextPopular.Text = Localization.Get(StringName.PopularPayment);
		UpdateState();

        for (int n = 0; n < SpetialEffect.Length; n++)
        {
            // Only the effect object whose position equals the pack index is active.
            SpetialEffect[n].SetActive(n == index);
        }
    }

    private void UpdateState()
    {
        Icon.PlayAnim(0);
        // The icon frame is Button.ID, so the ID has to be set before Setup.
        Icon.SetCurFrame(Button.ID);
        IconAds.Hide(!_Config.NoAds);
        IconPopular.Hide(!_Config.BestValue);
        TextPopular.Hide(!_Config.BestValue);
        Stars.Text = _Config.MCoins + " + " + _Config.BonusCoins;

        if (_Info == null)
        {
            // The config price is in hundredths: 199 becomes "1.99 USD".
            Price.Text = (_Config.Price / 100f).ToString("f2") + " USD";
        }
        else
        {
            // The store's formatted price is used only if the font can draw every character in it;
            // otherwise the raw price and currency code are shown.
            if (_Info.formattedPrice == null || Price.SpriteFont.RemoveUnsupportedCharacters(_Info.formattedPrice) != _Info.formattedPrice)
            {
                Price.Text = _Info.price + " " + _Info.currencyCode;
            }
            else
            {
                Price.Text = _Info.formattedPrice;
            }
        }
    }

    public void UpdatePrice(System.Collections.Generic.List<Billing.ProductInfo> infos)
    {
        for (int i = 0; i < infos.Count; i++)
        {
            if (infos[i].productId == _Config.GetProductID())
            {
                _Info = infos[i];
                UpdateState();
                return;
            }
        }
        // When no product matches, any earlier store info is dropped and the config price is shown
        // again.
        _Info = null;

        UpdateState();
    }
    #endregion Public Funcs
}
