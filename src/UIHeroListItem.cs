/*
 * Shows one hero in the main menu list and lets a locked hero be unlocked with MCoins. Start reads
 * the unlock price from the hero config and wires up the button. A click either pays, unlocks and
 * refreshes the main menu, or opens the bank dialog when coins are short.
 */
using UnityEngine;

public class UIHeroListItem : MonoBehaviour
{
    #region Public Exposed To Editor
    public HeroType heroType;

    public PackedSprite heroIcon;
    public UIButton unlockButton;
    public SpriteText unlockPrice;
    public SpriteText unlockText;
    public SpriteText rating;
    public SpriteText ratingDescription;
    [HideInInspector]
    public int mcoins;

    public MainMenuDlg mainMenuDlg;
    #endregion Public Exposed To Editor

    #region Private Vars
    private Color _DisabledColor = new Color(0.47f, 0.72f, 1f, 0.2f);
    #endregion Private Vars

    #region Public Funcs

    public void Start()
    {
        if (!Profile.Instance.GetHero(heroType).Locked)
        {
            // Unlocked heroes keep the button, but it is moved 1000 units up rather than
            // deactivated.
            unlockButton.gameObject.transform.position += new Vector3(0, 1000);
        }
        else
        {
            var heroCommonConfigs = DataBase.HeroCommonConfig;         
            for (var i = 0; i < heroCommonConfigs.HeroUnlockPrice.Length; i++)
            {
                // Only the entry matching heroType sets the price and rating; if none matches,
                // mcoins keeps its default.
                if(heroCommonConfigs.HeroUnlockPrice[i].HeroType == heroType)
                {
                    mcoins = heroCommonConfigs.HeroUnlockPrice[i].McoinPrice;
                    unlockPrice.Text = mcoins.ToString();
                    unlockText.Text = Localization.Get(StringName.UnlockFor);
                    rating.Text = heroCommonConfigs.HeroUnlockPrice[i].RatingPrice.ToString();
                    ratingDescription.Text = Localization.Get(StringName.NeededRating);
                }
                heroIcon.SetColor(_DisabledColor);
            }

            unlockButton.OnClick += UnlockButtonClick;
        }
    }

    public void Unlock()
    {
        heroIcon.SetColor(Color.white);
        Profile.Instance.GetHero(heroType).Locked = false;
        Profile.Instance.Save();
        // Moves the button 1000 units along x, after the unlock has been saved to the profile.
        unlockButton.transform.position += new Vector3(1000, 0);
    }

    public void UnlockButtonClick(int id)
    {
        if (Profile.Instance.MCoins >= mcoins)
        {
            SoundManager.Play(SoundName.BuyItem);
            Profile.Instance.MCoins -= mcoins;
            Statistics.UseMCoins(name + " Unlocked", mcoins, 0);
            Unlock();
            mainMenuDlg.UpdateDialog();
        }
        else
        {
            SoundManager.Play(SoundName.Click);
            mainMenuDlg.Hide();
            GameAPI.Instance.ShowDialog(DialogName.Bank);
        }
    }


    #endregion Public Funcs
    #region Other Funcs

    void OnDestroy ()
	{
        // This also runs for unlocked heroes, where Start never subscribed; removing a handler
        // that was never added changes nothing.
        unlockButton.OnClick -= UnlockButtonClick;
    }
#endregion Other Funcs
}
