/*
 * Shows the bank dialog. Init builds one coin-pack button per in-app config on the first page.
 * Show lays out the scroll list, selects the visible page, refreshes the gold and silver counters
 * and requests store prices. Show subscribes to coin changes and to the list's snap callback, and
 * Hide removes both, so the two calls belong together. A coin purchase blocks UI input and shows a
 * wait backdrop until the billing manager reports that the payment window has closed, while
 * star-priced items are paid from the profile directly.
 */
using System;
using System.Collections.Generic;
using Billing;
using UnityEngine;

public class BankDlg : Dialog
{
    #region Defines

    /// <summary>
    /// Number of shop item buttons on one scroll-list page, laid out by SetupShopItems as two rows
    /// of three.
    /// </summary>
    private const int ItemsPerPage = 6;

    #endregion Defines

    #region Public Exposed To Editor
    public GameObject[] Pages;

    public SpriteText Title;

    public SpriteText PleaseWait;

    public UIScoreText Gold;
    public UIScoreText Silver;

    public GameObject ShopMCoinPrefab;
    public GameObject ShopItemButtonPrefab;

    public UIScrollList ScrollList;
    public GameObject WaitBack;
    public SpriteText WaitCaption;

    #endregion Public Exposed To Editor

    #region Private Vars

    private int _Page;

    /// <summary>
    /// Scroll-list index remembered from the last snap, so Show scrolls back to it with zero
    /// duration.
    /// </summary>
    private int _SelectedItem;

    private UIMCoinButton[] _CoinButtons;
    private UIShopItemButton[] _ItemButtons;

    #endregion Private Vars

    #region Protected Funcs

    public override void Init()
    {
        base.Init();

        SetupMCoinPage();

        Title.Text = Localization.Get(StringName.Shop);
        PleaseWait.Text = Localization.Get(StringName.PleaseWait);
    }
    public override void Show()
    {
        base.Show();

        ScrollList.Start();
        ScrollList.PositionItems();
        ScrollList.ScrollToItem(_SelectedItem, 0f);

        // Paired with RemoveItemSnappedDelegate in Hide, just as the coin event below is paired
        // with its removal there.
        ScrollList.AddItemSnappedDelegate(OnItemSnapped);

        UpdatePage();
        UpdateLabels();
        UpdatePurchaseInfo();

        Profile.Instance.MCoinsChangedEvent += MCoinsChangedHadler;
        // Clears any input block, such as one set by OnMCoinBuy, before the dialog becomes usable.
        UIManager.instance.blockInput = false;

        WaitBack.SetActive(false);
    }

    public override void Hide()
    {
        base.Hide();

        Profile.Instance.MCoinsChangedEvent -= MCoinsChangedHadler;
        ScrollList.RemoveItemSnappedDelegate(OnItemSnapped);
    }

    #endregion ProtectedFuncs

    #region Private Funcs
    private void MCoinsChangedHadler()
    {
        Gold.SetValue(Profile.Instance.MCoins, true);
    }
    private void UpdatePurchaseInfo()
    {
        // The handler removes itself on the first inventory reply, so each call leads to at most
        // one price refresh of the coin buttons.
        BillingManager.Instance.OnInventory += OnInventoryUpdate;
        BillingManager.Instance.UpdateInfo(DataBase.InAppConfigs.GetProductsList());
    }
    private void OnInventoryUpdate(bool status, List<ProductInfo> infos)
    {
        BillingManager.Instance.OnInventory -= OnInventoryUpdate;
        // The status flag is not checked; the reply list goes to every coin button, and each one
        // picks its own product out of it.
        for (int n = 0; n < _CoinButtons.Length; n++)
        {
            _CoinButtons[n].UpdatePrice(infos);
        }
    }
    private void OnItemSnapped(IUIListObject item)
    {
        _SelectedItem = item.Index;
    }
    private void OnMCoins()
    {
        SoundManager.Play(SoundName.Click);
        _Page = 0;
        UpdatePage();
    }

    private void OnEquipment()
    {
        SoundManager.Play(SoundName.Click);
        _Page = 1;
        UpdatePage();
    }

    private void UpdatePage()
    {
        // Activates only the page at _Page; an index outside Pages leaves every page hidden.
        for (int n = 0; n < Pages.Length; n++)
        {
            if (n != _Page)
            {
                Pages[n].SetActive(false);
            }
            else
            {
                Pages[n].SetActive(true);
            }
        }
    }

    private void SetupMCoinPage()
    {
        int cnt = DataBase.InAppConfigs.Configs.Length;
        _CoinButtons = new UIMCoinButton[cnt];

        for (int n = 0; n < cnt; n++)
        {
            GameObject item = Instantiate(ShopMCoinPrefab) as GameObject;
            _CoinButtons[n] = item.GetComponent<UIMCoinButton>();
            // The ID must be set before Setup, because UIMCoinButton uses it as the icon frame; it
            // is also the config index that OnMCoinBuy receives.
            _CoinButtons[n].Button.ID = n;
            _CoinButtons[n].Button.OnClick += OnMCoinBuy;
            _CoinButtons[n].Setup(n, DataBase.InAppConfigs.Configs[n]);

            // Indices 0 to 2 go on the upper row and the rest on the lower row. For n = 4, x = 174
            // + 1 * 338 = 512 and y = 236, giving a local position of (0, -148).
            float y = n < 3 ? 540 : 236;
            float x = 174 + (n % 3) * 338;

            item.transform.parent = Pages[0].transform;
            item.transform.localPosition = new Vector3(x - 512, y - 384, -0.1f);
            item.transform.localRotation = Quaternion.identity;
            item.transform.localScale = Vector3.one;
        }
    }

    private void SetupShopItems()
    {
        int cnt = DataBase.ShopMetagameConfig.Configs.Length;
        _ItemButtons = new UIShopItemButton[cnt];

        // Computes the page count rounded up, and rem becomes the count on the last page. With 14
        // items there are 2 full pages plus rem 2, so 3 pages; with 12 items rem becomes 6 and the
        // last page is full; with 0 items no page is made.
        int pages = cnt / ItemsPerPage;
        int rem = cnt % ItemsPerPage;
        int items = 0;
        if (rem > 0)
        {
            pages++;
        }
        else
        {
            rem = ItemsPerPage;
        }

        for (int n = 0; n < pages; n++)
        {
            GameObject page = new GameObject("Page" + n);
            UIListItemContainer container = page.AddComponent<UIListItemContainer>();
            page.transform.localPosition = Vector3.zero;

            int cntInPage = ItemsPerPage;
            if (n == pages - 1)
            {
                cntInPage = rem;
            }

            for (int m = 0; m < cntInPage; m++)
            {
                GameObject item = Instantiate(ShopItemButtonPrefab) as GameObject;
                item.transform.parent = page.transform;
                float y = m < 3 ? 480 : 216;
                float x = 182 + (m % 3) * 330;
                item.transform.localPosition = new Vector3(x - 512, y - 384, -0.1f);

                // items counts across all pages, so it serves as both the config index and the
                // button ID passed to OnShopItem.
                _ItemButtons[items] = item.GetComponent<UIShopItemButton>();
                _ItemButtons[items].Setup(DataBase.ShopMetagameConfig.Configs[items]);
                _ItemButtons[items].Button.ID = items;
                _ItemButtons[items].Button.OnClick += OnShopItem;

                items++;
            }

            container.Start();
            ScrollList.AddItem(container.gameObject);
        }
    }

    private void OnShopItem(int id)
    {
        SoundManager.Play(SoundName.BuyItem);

        int price = _ItemButtons[id].Config.Price;
        // The purchase needs enough stars and the profile's CanBuyItem flag; otherwise only the
        // sound plays and nothing is deducted.
        if (price <= Profile.Instance.Stars && Profile.Instance.CanBuyItem)
        {
            Profile.Instance.AddItem(_ItemButtons[id].Config.ID);
            Profile.Instance.Stars -= price;
            Profile.Instance.Save();

            UpdateLabels();
        }
    }

    private void OnMCoinBuy(int id)
    {
        SoundManager.Play(SoundName.BuyItem);
        InAppConfig cfg = DataBase.InAppConfigs.Configs[id];
        Debug.Log("OnMCoinBuy::" + cfg.GetProductID());

        // Input stays blocked and the wait backdrop stays visible until OnPaymentClosed runs.
        UIManager.instance.blockInput = true;
        WaitBack.SetActive(true);

        // Subscribed before Purchase is called and removed again by OnPaymentClosed itself, so
        // each purchase gets a single close handler.
        BillingManager.Instance.OnPaymentClosed += OnPaymentClosed;
        BillingManager.Instance.Purchase(cfg.GetProductID());
    }

    private void OnPaymentClosed(String productId)
    {
        BillingManager.Instance.OnPaymentClosed -= OnPaymentClosed;
        UpdateLabels();
        UIManager.instance.blockInput = false;
        WaitBack.SetActive(false);
    }

    private void UpdateLabels()
    {
        Gold.SetValue(Profile.Instance.MCoins, false);
        Silver.SetValue(Profile.Instance.Stars, false);
    }

    #endregion Private Funcs

    #region Unity Events

    public void Update()
    {
        // Escape is ignored unless the dialog is visible.
        if(!gameObject.activeSelf)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClose();
        }
    }

    private void OnClose()
    {
        SoundManager.Play(SoundName.Click);
        Hide();
        // Hide does not touch the input block, so it is cleared here before the main menu opens.
        UIManager.instance.blockInput = false;
        GameAPI.Instance.ShowDialog(DialogName.MainMenu);
    }
    #endregion UnityEvents
}
