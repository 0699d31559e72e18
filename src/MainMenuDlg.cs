/*
 * Drives the lobby screen, where the player browses heroes, upgrades a hero's skills with stars,
 * reads news and chat, and starts single-player or multiplayer games. Show wires profile,
 * scroll-list, chat and Photon callbacks and refreshes every panel; Hide undoes that wiring, so
 * the two must stay paired. Picking a hero in the scroll list changes the profile's selected hero,
 * and SelectedHeroChanged then rebuilds the name, the parameter bars and the skill table in a
 * fixed order. Multiplayer first loads the Parse config asynchronously, polled by a coroutine,
 * then checks the server, the logger state and the version before connecting to Photon. Photon
 * reports the outcome by calling methods of this object by name.
 */
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Parse;
using Rpg.Behavior;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class MainMenuDlg : Dialog
{
    /// <summary>
    /// Prefabs whose names must equal HeroType names, in the same order as the items of
    /// HeroScrollList, because GetHeroScrollIndex matches heroes to list positions by name.
    /// </summary>
    public GameObject[] HeroPrefabs;

    public UIButton NextHero;
    public UIButton PrevHero;
    public SpriteText HeroName;
    public SpriteText HeroDescription;
    public SpriteText SkillLevelText;
    public SpriteText RequiredItemText;
    public SpriteText GoldValue;
    public SpriteText SilverValue;
    public UIButton PlayPveBtn;
    public UIButton PlayPvpBtn;
    public PackedSprite Selected;
    /// <summary>
    /// Replaced in Init by twelve buttons found in the scene by path, so the size and contents set
    /// in the inspector are not used.
    /// </summary>
    public UISkillButton[] SkillButtons;

    public SpriteText SkillName;
    public SpriteText SkillDesc;
    public SpriteText SkillNextLevel;
    public SpriteText SkillActivatableText;
    public SpriteText SkillRequiredText;
    public UIButton UpBtn;
     
    /// <summary>
    /// Progress bars, each with a ParameterType; SetParameterProgress finds a bar by that type.
    /// </summary>
    public UIParameterProgress[] Parameters;

    /// <summary>
    /// Tab buttons matched by index to Pages; index 0 is skills, 1 is chat and 2 is news, as _Page
    /// uses them.
    /// </summary>
    public UIRadioBtn[] PageBtns;
    public GameObject[] Pages;
    public UIScrollList HeroScrollList;
    public UIScrollList NewsScrollList;
    public GameObject NewsPanelPrefab;
    public UIScrollList ChatScrollList;
    public GameObject ChatPanelPrefab;
    public UITextField ChatInput;
    public UIButton ChatSendButton;
    public SpriteText ChatError;
    
    /// <summary>
    /// Parameters of the selected hero, rebuilt by UpdateParams after each hero change or skill
    /// upgrade.
    /// </summary>
    GUIParameters _HeroParameters = null; 
    Hero TempHero;

    /// <summary>
    /// Makes InitializeHeroes run its setup once, even though Show runs on every opening of the
    /// dialog.
    /// </summary>
    bool _Initialized = false;

    /// <summary>
    /// Result of the last Parse config request; it stays None until the task callback sets Success
    /// or Failed, and the polling coroutine waits on it.
    /// </summary>
    ParseResult _ParseLoaded = ParseResult.None;

    /// <summary>
    /// Found lazily on first use in SetupSkillTable, then cached.
    /// </summary>
    Transform _Arrows;

    /// <summary>
    /// Price of the pending upgrade, set in OnUp and read by UpgradeSkill and the exchange dialog's
    /// OK handler.
    /// </summary>
    int _StarsCost;
    /// <summary>
    /// Coins needed to cover a stars shortfall, worked out in OnUp and charged in
    /// OnConfirmationShopOK.
    /// </summary>
    int _MCoinsCost;
     
    Profile _Profile;

    /// <summary>
    /// Index of the visible tab page.
    /// </summary>
    int _Page = 0;
    /// <summary>
    /// Index into SkillButtons of the highlighted skill; SelectSkill clears the old one before it
    /// stores the new one.
    /// </summary>
    int _SelectedSkill = 0;

    public override void Init()
    {
        base.Init();

        // The hero list is started here so it holds its items before Show scrolls it or
        // TryUnlockHeroes reads them.
        HeroScrollList.Start();

        _DialogName = DialogName.MainMenu;

        _Profile = Profile.Instance;

        SkillButtons = new UISkillButton[12];

        // Each button's click is bound by name to OnSkill_1 to OnSkill_12, which pass indexes 0 to
        // 11 to OnSkill; renaming those methods breaks this binding.
        for (int i = 0; i < SkillButtons.Length; i++)
        {
            string objName = "GameAPI/MainMenuDlg/LeftPanel/SkillsPanel/SkillBtn" + (i + 1);
            SkillButtons[i] = GameObject.Find(objName).GetComponent<UISkillButton>();
            SkillButtons[i].Button.methodToInvoke = "OnSkill_" + (i + 1);
        }
    }
    public void OnTest()
    { 
    }

    /// <summary>
    /// Sets up the parameter bars once; later calls return at once because _Initialized is already
    /// true.
    /// </summary>
    void InitializeHeroes()
    {
        if (_Initialized)
            return;

        _Initialized = true;

        //бегунки параметров
        for (int i = 0; i < Parameters.Length; i++)
        {
            Parameters[i].Setup();
        }
    }

    /// <summary>
    /// When the app resumes, the hero panel is rebuilt if the skills page is showing, so values
    /// that changed while paused appear.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        { 
            if (Profile.Instance != null)
            {
                if(_Page == 0)
                    SelectedHeroChanged(); 
            } 
        } 
    }

    public override void Show()
    {
        base.Show();

        // Unlocking runs first, so heroes that earned enough rating appear unlocked before the
        // hero and skill panels are built.
        TryUnlockHeroes();
         
        InitializeHeroes();

        // Limits Photon's by-name callbacks to this object, so the OnJoinedLobby, OnJoinedRoom and
        // failure handlers below are called while the menu is open; Hide clears the set.
        PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
        PhotonNetwork.SendMonoMessageTargets.Add(gameObject);

        _Profile.SelectedHeroChanged += SelectedHeroChanged;
        HeroScrollList.AddItemSnappedDelegate(OnHeroSnapped);

        PlayPveBtn.Text = Localization.Get(StringName.Fight);
        PlayPvpBtn.Text = Localization.Get(StringName.Multiplayer);
        PageBtns[0].Text = Localization.Get(StringName.Skills);
        PageBtns[1].Text = Localization.Get(StringName.Chat);
        PageBtns[2].Text = Localization.Get(StringName.News);
        UpBtn.Text = Localization.Get(StringName.Learn);
         
        // Removed again in Hide and OnDisable; removing a handler that is not attached has no
        // effect, so both removals are harmless.
        _Profile.MCoinsChangedEvent += UpdateGold;

         
        if (ParseLogger.State == ParseLoggerState.Success)
        {
            // The version check runs only when the logger has already succeeded, because the
            // supported versions come from the loaded config.
            if (!Config.IsVersionSupported())
            {
                ShowUpdateMessage();
            }
        }

        // Moves at once, with duration 0, to the list item of the hero the profile has selected.
        HeroScrollList.ScrollToItem(GetHeroScrollIndex(_Profile.SelectedHero), 0);

        SetupNews();
        // UpdateChat subscribes to chat events, and Hide undoes this through UnsubscribeFromChat.
        UpdateChat();
        UpdateDialog(); 

        //если мы в лобби и значение не сброшенно, это значит, что при возврате в лобби не было отправлено сообщение в RPCID.OnPlayerDisconnected
        if (!Config.CorrectBattleFinished)
        {
            // The flag is set back before the message is shown, so the lost-connection notice
            // appears only once per failed battle.
            Config.CorrectBattleFinished = true;
            var dlg = GameAPI.Instance.GetDialog(DialogName.Message) as MessageDlg;
            dlg.Show(Localization.Get(StringName.Error), Localization.Get(StringName.ConnectionLost));
        }

         
        StartLobbyTutorial();	
    }

    /// <summary>
    /// For each available hero that is still locked, checks every unlock-price entry for that hero
    /// type against the rating saved under "PlayerRating", which defaults to 0. For example, a
    /// rating of 150 against a RatingPrice of 100 unlocks the hero in the profile and removes the
    /// lock on its list item. The inner loop has no break, so every matching entry is checked.
    /// </summary>
    void TryUnlockHeroes()
    {
        for (int i = 0; i < Config.AvailableHeroes.Length; i++)
        {
            //если герой не разлочен 
            if (Profile.Instance.GetHero(Config.AvailableHeroes[i]).Locked)
            {
                //получаем инфу о стоимости героя
                HeroCommonConfig heroCommonConfig = DataBase.HeroCommonConfig;

                for (int k = 0; k < heroCommonConfig.HeroUnlockPrice.Length; k++)
                {
                    if (heroCommonConfig.HeroUnlockPrice[k].HeroType == Config.AvailableHeroes[i])
                    {
                        int playerRating = PlayerPrefs.GetInt("PlayerRating", 0);

                        //если рейтинг больше, героя надо разлочить
                        if (playerRating >= heroCommonConfig.HeroUnlockPrice[k].RatingPrice)
                        {
                            Profile.Instance.GetHero(Config.AvailableHeroes[i]).Locked = false;
                            GameObject prefab = HeroScrollList.GetItem(GetHeroScrollIndex(Config.AvailableHeroes[i])).gameObject;

                            //берем префаб соответствующий герою и снимаем замок с героя
                            if (prefab != null)
                            {
                                var compPrefab = prefab.GetComponent<UIHeroListItem>();
                                if (compPrefab != null)
                                {
                                    compPrefab.Unlock();
                                }
                            }
                        }
                    }
                }
            } 
        }
    }

    /// <summary>
    /// Resumes the three-step lobby tutorial at the first step not yet seen, using flags saved
    /// under LobbyTutorial1 to LobbyTutorial3. With flags 1, 0, 0 it starts at step 2. With the
    /// third flag set, nothing is shown. A set second flag leads to step 3 whatever the first flag
    /// holds.
    /// </summary>
    void StartLobbyTutorial()
    {
        int tutorial1 = PlayerPrefs.GetInt("LobbyTutorial1", 0);
        int tutorial2 = PlayerPrefs.GetInt("LobbyTutorial2", 0);
        int tutorial3 = PlayerPrefs.GetInt("LobbyTutorial3", 0);

        if (tutorial3 == 0)
        {
            if (tutorial2 == 0)
            {
                if (tutorial1 == 0)
                {
                    ShowLobbyTutorial1();
                }
                else
                {
                    ShowLobbyTutorial2();
                }
            }
            else
            {
                ShowLobbyTutorial3();
            }
        }
    }
    void ShowLobbyTutorial1()
    {   
        TutorialGUI pTutorial = GameAPI.Instance.TutorialGUI;
        // Subscribing before Show makes closing this step open step 2.
        pTutorial.CloseEvent += ShowLobbyTutorial2;
        
        // The flag is saved when the step opens, not when it closes, so quitting during the step
        // still marks it as seen.
        PlayerPrefs.SetInt("LobbyTutorial1", 1);

        pTutorial.Show(Localization.Get(StringName.LobbyTutorial1), gameObject, 5);

    }

    void ShowLobbyTutorial2()
    {
        
        TutorialGUI pTutorial = GameAPI.Instance.TutorialGUI;
        // Each step removes the handler that led to it and adds the next one, so a step is not
        // shown again on later closes. When a step is reached straight from StartLobbyTutorial,
        // removing a handler that was never attached does nothing.
        pTutorial.CloseEvent -= ShowLobbyTutorial2;
        pTutorial.CloseEvent += ShowLobbyTutorial3;

        PlayerPrefs.SetInt("LobbyTutorial2", 1);

        pTutorial.Show(Localization.Get(StringName.LobbyTutorial2), SilverValue.gameObject, 3);

    }

    void ShowLobbyTutorial3()
    {
        TutorialGUI pTutorial = GameAPI.Instance.TutorialGUI;
        // The last step only removes its own handler, which ends the chain.
        pTutorial.CloseEvent -= ShowLobbyTutorial3;       

        PlayerPrefs.SetInt("LobbyTutorial3", 1);

        pTutorial.Show(Localization.Get(StringName.LobbyTutorial3), PlayPveBtn.gameObject, 2);
    }

    /// <summary>
    /// Starts multiplayer by reloading the Parse config. The reachability check fails fast with a
    /// retry dialog before any request is made. Otherwise the waiting dialog opens and the
    /// request's result is handed to the coroutine through _ParseLoaded.
    /// </summary>
    void ReloadConfigAndStartMultiplayer()
    {
        PhotonNetwork.MaxResendsBeforeDisconnect = 10;

        if ( Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowConnectionFailedMessage(OnTryAgain);
            return;
        } 

        ShowConnectionDlg();

        // Reset before the request so the coroutine cannot act on the result of an earlier
        // attempt.
        _ParseLoaded = ParseResult.None;
         
        // ContinueWith may call back off Unity's main thread, so the callback only records the
        // result, and the coroutine, which runs on the main thread, acts on it.
        ParseConfig.GetAsync().ContinueWith(LoadParseConfigOperationEnd);
        StartCoroutine(LoadParseConfigAsync());
    }

    /// <summary>
    /// Polls once per frame until the request finishes, then closes the waiting dialog. On failure
    /// it offers a retry through OnTryAgain. On success it applies the send rates from the freshly
    /// loaded config before OpenMultiplayer.
    /// </summary>
    IEnumerator LoadParseConfigAsync()
    {
        while (_ParseLoaded == ParseResult.None)
            yield return null;

        HideConnectionDlg(); 

        if (_ParseLoaded == ParseResult.Failed)
        {
            ShowConnectionFailedMessage(OnTryAgain);
            yield return false;
            yield break;
        }

        PhotonNetwork.sendRate = Config.Data.ClientSendRate;
        PhotonNetwork.sendRateOnSerialize = Config.Data.ClientSendRateOnSerialize;

        OpenMultiplayer(); 
    }

    /// <summary>
    /// A faulted task marks the load as failed; any other completion passes the result to
    /// Config.Setup before Success is set, so the coroutine only sees Success once the config is in
    /// place.
    /// </summary>
    void LoadParseConfigOperationEnd(Task<ParseConfig> task)
    {
        if (task.IsFaulted)
        {
            _ParseLoaded = ParseResult.Failed;
        }
        else
        {
            Debug.Log("ParseConfig loaded successfully");
            Config.Setup(task.Result);  //объекты доступные в Parse всегда активны и связаны с Config
            _ParseLoaded = ParseResult.Success;
        }
    }

    /// <summary>
    /// Refreshes both currency labels, switches to the skills page and rebuilds the hero panels.
    /// </summary>
    public void UpdateDialog()
    {
        UpdateGold();
        UpdateSilver();

        _Page = 0;
        UpdatePage();

        SelectedHeroChanged();
    } 

    /// <summary>
    /// Rebuilds everything that depends on the selected hero. SetupSkillTable must run before
    /// SetupHeroPanel, because the buttons need their skill configs before their saved data is
    /// matched by SkillID. SelectSkill(0) reads that data. The silver label here shows the selected
    /// hero's Stars, while UpdateSilver shows the profile's Stars.
    /// </summary>
    void SelectedHeroChanged()
    { 
        HeroLocalization c = Localization.GetHero(_Profile.SelectedHero);

        HeroName.Text = c.Name;
        HeroDescription.Text = c.Description;
        SilverValue.Text = _Profile.SelectedHeroData.Stars.ToString();

        UpdateParams();
        SetupSkillTable();
        SetupHeroPanel();
        SelectSkill(0);
        SetupHeroButtons();
    }

    /// <summary>
    /// The snapped item's GameObject name is parsed as a HeroType, the same naming that
    /// GetHeroScrollIndex relies on.
    /// </summary>
    void OnHeroSnapped(IUIListObject item)
    {
        _Profile.SelectedHero = TxtHelper.ToEnum<HeroType>(item.gameObject.name); 
    }

    /// <summary>
    /// Builds the parameter set of the selected hero from the base hero and weapon configs, then
    /// adds physical armor and the bonuses of learned persistent skills. Armor starts at minus
    /// GuiArmor.Max, and UpdateParams reverses that offset for display. Armor uses a fixed level of
    /// 1, and only the first physical armor entry counts.
    /// </summary>
    GUIParameters GetHeroParameters()
    {
        int level = 1;
        HeroConfig heroConfig = DataBase.HeroConfigs.Get(_Profile.SelectedHero);
        WeaponConfig weaponConfig = DataBase.WeaponConfigs.Get(heroConfig.WeaponID);

        GUIParameters p = new GUIParameters();
        p.Add(ParameterType.HealthMax, heroConfig.Health);
        p.Add(ParameterType.Speed, heroConfig.Speed);
        p.Add(ParameterType.AttackSpeed, heroConfig.AttackSpeed);

        WeaponDamageConfig weaponDamage = weaponConfig.GetDamage(DamageArmorType.Physical);
        p.Add(ParameterType.DamagePhysical, weaponDamage.DamageMax);
        p.Add(ParameterType.WeaponAccuracy, weaponConfig.Accuracy);

        p.Add(ParameterType.ArmorPhysical, -DataBase.HeroCommonConfig.GuiArmor.Max);
        
        for (int i = 0; i < heroConfig.Armors.Length; i++)
        {
            if (heroConfig.Armors[i].ArmorType == DamageArmorType.Physical)
            {   
                p[ParameterType.ArmorPhysical].Add(new IDObject(), heroConfig.Armors[i].Parameter.Modifier, heroConfig.Armors[i].Parameter.GetValue(level));
                break;
            }
        }

        var heroData = _Profile.SelectedHeroData;

        for (int i = 0; i < heroData.Skills.Count; i++)
        {
            var skillData = heroData.Skills[i];

            var container = DataBase.BehaviorContainerConfigs[skillData.Skill];

            for (int j = 0; j < container.Behaviors.Length; j++)
            {
                var behavior = container.Behaviors[j];

                if (behavior.BehaviorConfig.Type == BehaviorType.Persistent)
                {   
                    for (int k = 0; k < behavior.Parameters.Length; k++)
                    {
                        var param = behavior.Parameters[k];

                        // Only parameter types already added above get skill bonuses, and skills
                        // at level 0 add nothing.
                        if (p[param.Type] != null && skillData.Level > 0)
                        {
                            p[param.Type].Add(new IDObject(), param.Config.Modifier, param.Config.GetValue(skillData.Level));
                        }  
                    }
                }
            }

            
        }

        return p;
    }

    /// <summary>
    /// Escape, which is also the Android back button, opens an exit confirmation only while the
    /// menu object is active.
    /// </summary>
    public void Update()
    {
        if (!gameObject.activeSelf)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            var confirmationDlg = GameAPI.Instance.GetDialog(DialogName.Confirmation) as ConfirmationDlg;
            confirmationDlg.Caption.Text = Localization.Get(StringName.ExitFromGame);
            confirmationDlg.Message.Text = Localization.Get(StringName.ExitFromGameMessage);
            confirmationDlg.Show(OnExitConfirmed, null);
        }
    }

    void OnExitConfirmed()
    {
        Application.Quit();
    }

    /// <summary>
    /// Undoes the subscriptions made in Show and UpdateChat before the base hide. The chat
    /// connection is closed only when the config asks for it.
    /// </summary>
    public override void Hide()
    {  
        PhotonNetwork.SendMonoMessageTargets = null;
        _Profile.MCoinsChangedEvent -= UpdateGold; 
        _Profile.SelectedHeroChanged -= SelectedHeroChanged;
        HeroScrollList.RemoveItemSnappedDelegate(OnHeroSnapped);
         
        UnsubscribeFromChat(); 

        if (Config.Data.Chat.AlwaysDisconnect)
        {
            PhotonChat.Instance.Disconnect();
        }

        base.Hide();
    }

    void OnDestroy()
    {
        PhotonNetwork.SendMonoMessageTargets = null;
    } 

    /// <summary>
    /// Detaches the coin label when the object is disabled without Hide; the null check covers a
    /// disable that happens before Init has set _Profile.
    /// </summary>
    void OnDisable()
    {
        if (_Profile != null)
            _Profile.MCoinsChangedEvent -= UpdateGold;
    }

    /// <summary>
    /// Shows only the arrow group whose child name equals the selected hero's type name. It then
    /// assigns each of the twelve buttons the config of the skill at the same index in the hero's
    /// skill list, so that list must hold at least twelve entries.
    /// </summary>
    void SetupSkillTable()
    {  
        if (_Arrows == null)
        {
            string skillPanel = "GameAPI/MainMenuDlg/LeftPanel/SkillsPanel/Arrows";
            GameObject arrows = GameObject.Find(skillPanel);
            _Arrows = arrows.GetComponent<Transform>();
        }

        string name = _Profile.SelectedHero.ToString();

        foreach (Transform item in _Arrows)
        {
            item.gameObject.SetActive(item.gameObject.name == name);
        }
        
        for (int i = 0; i < SkillButtons.Length; i++)
        {
            SkillButtons[i].enabled = false;
        }

        HeroSkillsConfig heroSkillsConfig = DataBase.HeroSkillsConfigs.Get(_Profile.SelectedHero);

        string[] _Skills = heroSkillsConfig.GetSkills();

        for (int i = 0; i < SkillButtons.Length; i++)
        {
            SkillButtons[i].Setup(heroSkillsConfig.GetHeroSkillConfig(_Skills[i]));
        }

        UpdateSkillsAvailability();
    }

    /// <summary>
    /// Single-player start: writes the profile ID, the Blue team, the hero and its XML-serialized
    /// skills into the local Photon player's existing properties, then swaps this dialog for the
    /// map.
    /// </summary>
    void OnPlay()
    {
        Hashtable props = PhotonNetwork.player.customProperties;
        props[PlayerProperties.ID] = ParseLogger.ProfileID;
        props[PlayerProperties.Team] = TeamType.Blue;
        props[PlayerProperties.Hero] = Profile.Instance.SelectedHero;
        props[PlayerProperties.Skills] = XML.SerializeToString(Profile.Instance.SelectedHeroData.Skills);

        PhotonNetwork.player.SetCustomProperties(props); 

        SoundManager.Play(SoundName.Click);  

        Hide();
        GameAPI.Instance.ShowDialog(DialogName.Map);
    }

    void OnMultiplayer()
    { 
        SoundManager.Play(SoundName.Click);

        ReloadConfigAndStartMultiplayer();
    }

    /// <summary>
    /// Runs the multiplayer checks in order: a valid server index, reachability, the Parse logger
    /// state, then the version. An index of -1 or one past the server list opens the options dialog
    /// to pick a server. If the logger is not ready, it is started and OnParseStateChanged
    /// re-enters this method when the logger settles.
    /// </summary>
    void OpenMultiplayer()
    {
        //если валидный сервер не выбран, открывает окно выбора сервера
        if (Config.ServerIndex == -1 || Config.ServerIndex >= Config.Data.Servers.Length)
        {
            OnOptions();
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowConnectionFailedMessage(OnTryAgain);
            return;
        }

        if (ParseLogger.State != ParseLoggerState.Success)
        {
            ParseLogger.OnStateChanged += OnParseStateChanged;
            ParseLogger.Init();
        }
        else
        {
            if (!Config.IsVersionSupported())
            {
                ShowUpdateMessage();
            }
            else
            {
                StartMultiplayer();
            }
        } 
    }

    /// <summary>
    /// Offers the update; OK opens the store link from the config and quits, and Cancel does
    /// nothing.
    /// </summary>
    void ShowUpdateMessage()
    {
        var confirmationDlg = GameAPI.Instance.GetDialog(DialogName.Confirmation) as ConfirmationDlg;
        confirmationDlg.Caption.Text = Localization.Get(StringName.VersionExpired); 
        confirmationDlg.Message.Text = Localization.Get(StringName.DoYouWantUpdateVersion);
        confirmationDlg.OkCaption.Text = Localization.Get(StringName.UpdateGame);
        confirmationDlg.CancelCaption.Text = Localization.Get(StringName.Cancel);
        confirmationDlg.Show(OnUpdateGame, null); 
    }

    /// <summary>
    /// Shared error dialog; the callback passed in runs when the player chooses to try again.
    /// </summary>
    void ShowConnectionFailedMessage(System.Action callback)
    { 
            var confirmationDlg = GameAPI.Instance.GetDialog(DialogName.Confirmation) as ConfirmationDlg;

            confirmationDlg.Caption.Text = Localization.Get(StringName.ConnectionError);
            confirmationDlg.Message.Text = Localization.Get(StringName.InternetConnectionFailed);
            confirmationDlg.OkCaption.Text = Localization.Get(StringName.TryAgain);
            confirmationDlg.CancelCaption.Text = Localization.Get(StringName.Cancel);
            confirmationDlg.Show(callback, null); 
    }

    void OnUpdateGame()
    {
        Application.OpenURL(Config.Data.UpdateAndroidUrl);
        Application.Quit();
    }

    /// <summary>
    /// Intermediate Initalizing states are ignored; the handler detaches only on a final state, so
    /// it runs once per Init. Success goes back into OpenMultiplayer.
    /// </summary>
    void OnParseStateChanged()
    {
        Debug.Log("OnParseStateChanged " + ParseLogger.State);

        if (ParseLogger.State == ParseLoggerState.Initalizing)
        {
            Debug.Log("Wait next parse event: " + ParseLogger.State);
            return;
        }

        ParseLogger.OnStateChanged -= OnParseStateChanged;

        if (ParseLogger.State == ParseLoggerState.Failed)
        {
            ShowConnectionFailedMessage(OnTryAgain);
        }
        else
        {
            OpenMultiplayer();
        }
    }

    /// <summary>
    /// Retrying starts over from the Parse config reload, unlike OnReconnect, which only retries
    /// the Photon connection.
    /// </summary>
    void OnTryAgain()
    {
        Debug.Log("Try Again");
        ReloadConfigAndStartMultiplayer();
    }

    /// <summary>
    /// Returns the position of the prefab named after the hero type, or -1 when no prefab has that
    /// name.
    /// </summary>
    int GetHeroScrollIndex(HeroType type)
    {
        for (int i = 0; i < HeroPrefabs.Length; i++)
        {
            if (HeroPrefabs[i].name == type.ToString())
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Maps each value into a 0..1 bar position as (value minus the GUI minimum) divided by the GUI
    /// range. For example, health 150 with a minimum of 100 and a distance of 200 gives 0.25. For
    /// armor with Max 100 and hero armor 30, the stored value is -70, so the label shows (1 - 0.7)
    /// times 100 = 30, and with Min 0 and a distance of 100 the bar sits at 1 - 0.7 = 0.3. Damage
    /// is shown rounded up.
    /// </summary>
    void UpdateParams()
    {
        _HeroParameters = GetHeroParameters();

        HeroCommonConfig _HeroCommonConfig = DataBase.HeroCommonConfig;

        SetParameterProgress(ParameterType.HealthMax, (_HeroParameters[ParameterType.HealthMax].Value - _HeroCommonConfig.GuiHealth.Min) / _HeroCommonConfig.GuiHealth.GetDistance(), _HeroParameters[ParameterType.HealthMax].Value);
        SetParameterProgress(ParameterType.ArmorPhysical, 1f + (_HeroParameters[ParameterType.ArmorPhysical].Value + _HeroCommonConfig.GuiArmor.Min) / _HeroCommonConfig.GuiArmor.GetDistance(), (1f + _HeroParameters[ParameterType.ArmorPhysical].Value / _HeroCommonConfig.GuiArmor.Max) * 100f);
        float weapon = _HeroParameters[ParameterType.DamagePhysical].Value; 
        SetParameterProgress(ParameterType.DamagePhysical, (weapon - _HeroCommonConfig.GuiDamage.Min) / _HeroCommonConfig.GuiDamage.GetDistance(), Mathf.Ceil(weapon)); 
        SetParameterProgress(ParameterType.AttackSpeed, (_HeroParameters[ParameterType.AttackSpeed].Value - _HeroCommonConfig.GuiAttackSpeed.Min) / _HeroCommonConfig.GuiAttackSpeed.GetDistance(), _HeroParameters[ParameterType.AttackSpeed].Value);
        SetParameterProgress(ParameterType.Speed, (_HeroParameters[ParameterType.Speed].Value - _HeroCommonConfig.GuiSpeed.Min) / _HeroCommonConfig.GuiSpeed.GetDistance(), _HeroParameters[ParameterType.Speed].Value);
    }

    /// <summary>
    /// Updates the first bar of the given type; a warning is logged when no bar has it.
    /// </summary>
    void SetParameterProgress(ParameterType type, float value, float showValue)
    {
        for (int i = 0; i < Parameters.Length; i++)
        {
            if (Parameters[i].Type == type)
            {
                Parameters[i].SetValue(value, showValue);
                return;
            }
        }
        Debug.LogWarning("Parameter " + type + " not found!");
    }

    /// <summary>
    /// Prev is enabled only when there is more than one hero and the snapped item is not the first;
    /// Next only when it is not the last. Both play buttons need the selected hero to be unlocked.
    /// </summary>
    void SetupHeroButtons()
    {
        bool severalHeroes = _Profile.HeroCount != 1;
        int heroIndex = HeroScrollList.SnappedItem.Index;
        PrevHero.controlIsEnabled = severalHeroes && heroIndex != 0;

        bool unlocked = !_Profile.GetHero(_Profile.SelectedHero).Locked;
        PlayPveBtn.controlIsEnabled = unlocked;
        PlayPvpBtn.controlIsEnabled = unlocked;
         
        NextHero.controlIsEnabled = severalHeroes && heroIndex+1 < HeroScrollList.Count;
    }

    /// <summary>
    /// Does nothing on the last item; otherwise the list snaps to the next hero, which then goes
    /// through OnHeroSnapped.
    /// </summary>
    void OnNextHero()
    {
        SoundManager.Play(SoundName.Click);
        int heroIndex = HeroScrollList.SnappedItem.Index;
         
        if (heroIndex + 1 == HeroScrollList.Count)
            return;

        HeroScrollList.ScrollToItem(heroIndex + 1, HeroScrollList.minSnapDuration);
    }

    void OnPrevHero()
    {
        SoundManager.Play(SoundName.Click);

        int heroIndex = HeroScrollList.SnappedItem.Index;
         
        if (heroIndex - 1 < 0)
            return;

        HeroScrollList.ScrollToItem(heroIndex - 1, HeroScrollList.minSnapDuration);
    }

    void OnCoins()
    {
        OnShop();
    }

    /// <summary>
    /// Adds 1000 stars to the profile and refreshes the silver label.
    /// </summary>
    void OnStars()
    {
        _Profile.Stars += 1000;
        UpdateSilver();
    } 

    void UpdateGold()
    {
        GoldValue.Text = _Profile.MCoins.ToString();
    }

    void UpdateSilver()
    {
        SilverValue.Text = _Profile.Stars.ToString();
    }

    /// <summary>
    /// Gives each button the saved skill data whose ID matches the button's SkillID.
    /// </summary>
    void SetupHeroPanel()
    {
        SkillDataList Skills = Profile.Instance.SelectedHeroSkills;

        for (int i = 0; i < SkillButtons.Length; i++)
        {
            SkillButtons[i].UpdateData(Skills.Get(SkillButtons[i].SkillID));
        }
    }

    void OnSkill(int i)
    {
        SoundManager.Play(SoundName.Click);
        SelectSkill(i);
    }

    /// <summary>
    /// Moves the highlight to the chosen button and fills the detail texts. The sprite goes 5 units
    /// above the button and one unit lower in z. The learn button is hidden at max level and
    /// disabled while prerequisites are unlearned or the hero is locked.
    /// </summary>
    void SelectSkill(int i)
    {
        SkillButtons[_SelectedSkill].Selected = false;
        SkillButtons[i].Selected = true;
        _SelectedSkill = i;

        Vector3 position = SkillButtons[i].transform.position;
        position.z--;
        position.y += 5;
        Selected.transform.position = position;

        SkillData skillData = SkillButtons[i].SkillData;
        SkillConfig skillConfig = SkillButtons[i].SkillConfig; 
        HeroSkillConfig heroSkillConfig = SkillButtons[i].HeroSkillConfig;
        List<string> requiredSkills = GetRequiredSkills(heroSkillConfig.SkillID);

        UpBtn.controlIsEnabled = requiredSkills.Count == 0 && !_Profile.GetHero(_Profile.SelectedHero).Locked;
        UpBtn.gameObject.SetActive((skillData.Level < heroSkillConfig.MaxLevel));

        SkillName.Text = Localization.GetSkill(skillData.Skill).Name;
        SkillActivatableText.Text = Localization.Get(
            !skillConfig.Activatable ? StringName.SkillPassive : StringName.SkillActive
            );

        string skillDesc;
        string skillNextLevel = string.Empty;
        // An unlearned skill previews level 1. A learned one shows its current level, plus the
        // next level while it is below max on an unlocked hero.
        if (skillData.Level == 0)
        {
            skillDesc = Localization.Get(StringName.FirstLevel) + "\n" + Localization.GetSkill(skillData.Skill).GetLevelInformation(1, skillConfig, _Profile.SelectedHero);
        }
        else
        {
            skillDesc = Localization.Get(StringName.CurrentLevel) + "\n" + Localization.GetSkill(skillData.Skill).GetLevelInformation(skillData.Level, skillConfig, _Profile.SelectedHero);
            if (skillData.Level < heroSkillConfig.MaxLevel && !_Profile.GetHero(_Profile.SelectedHero).Locked)
            {
                skillNextLevel = Localization.Get(StringName.NextLevel) + "\n" + Localization.GetSkill(skillData.Skill).GetLevelInformation(skillData.Level + 1, skillConfig, _Profile.SelectedHero);
            }
        } 

        SkillDesc.Text = skillDesc;
        SkillNextLevel.Text = skillNextLevel;
        // Shows progress as level over max, for example "2/5".
        SkillLevelText.Text = skillData.Level + "/" + heroSkillConfig.MaxLevel;

        skillDesc = string.Empty;
        // Joins unmet prerequisites as "A, B" and places them in the SkillRequired template; with
        // none, the text stays empty.
        for (int i1 = 0; i1 < requiredSkills.Count; i1++)
        {
            skillDesc += Localization.GetSkill(requiredSkills[i1]).Name;
            if(i1 != requiredSkills.Count-1)
                skillDesc += ", ";
        }

        if (requiredSkills.Count != 0)
            skillDesc = string.Format(Localization.Get(StringName.SkillRequired), skillDesc);

        //Необходимые условия для прокачки скилла
        if (skillConfig.HasRequirements)
        {
            List<string> strItems = new List<string>();
            SkillRequirementConfig skillRequirementConfig = skillConfig.RequirementConfig;
            // Only entries flagged as activators are listed. Item types are localized by type, and
            // single items by ID through their Name.
            for (int j = 0; j < skillRequirementConfig.ItemTypes.Length; j++)
            {
                if (skillRequirementConfig.ItemTypes[j].Activator)
                {
                    strItems.Add(Localization.GetItem(skillRequirementConfig.ItemTypes[j].ItemType));
                }
            }
            for (int j = 0; j < skillRequirementConfig.Items.Length; j++)
            {
                if (skillRequirementConfig.Items[j].Activator)
                {
                    strItems.Add(Localization.GetItem(skillRequirementConfig.Items[j].ItemID).Name);
                }
            }
            RequiredItemText.Text = Localization.Get(StringName.RequiredItem, string.Join(", ", strItems.ToArray()));
        }
        else
        {
            RequiredItemText.Text = string.Empty;
        }

        SkillRequiredText.Text = skillDesc; 
    }

    /// <summary>
    /// A button is enabled only when none of its prerequisites are still at level 0 and the
    /// selected hero is unlocked.
    /// </summary>
    void UpdateSkillsAvailability()
    {
        //блокируем навыки относительно родителя
        UISkillButton skillBtn; 
        var Enabled = !_Profile.GetHero(_Profile.SelectedHero).Locked;
        for (int i = 0; i < SkillButtons.Length; i++)
        {
            skillBtn = SkillButtons[i];
            skillBtn.SetEnabled(GetRequiredSkills(skillBtn.HeroSkillConfig.SkillID).Count == 0 && Enabled);
        }
    }

    /// <summary>
    /// Walks the arcs that lead into the given skill in the hero's skill graph and returns each
    /// source skill still at level 0. An empty list means the skill can be learned. A source
    /// missing from the saved skills is logged and skipped, so it does not block the skill.
    /// </summary>
    List<string> GetRequiredSkills(string type)
    {
        List<string> ret = new List<string>();

        var arcs = DataBase.HeroSkillsConfigs.Get(_Profile.SelectedHero).GetRequiredSkills(type);

        for (int i = 0; i < arcs.Count; i++)
        {
            string requiredSkilltype = arcs[i].From.Attributes.SkillID;
            SkillData lock_cond_sk = Profile.Instance.SelectedHeroSkills.Get(requiredSkilltype);
                
            if (lock_cond_sk == null)
            {
                Debug.LogError(type + " ParrentSkill " + requiredSkilltype + " not found!");
                continue;
            }
            if (lock_cond_sk.Level < 1)
            {
                ret.Add(requiredSkilltype);
            }
        }

        return ret;
    }


    void OnSkill_1()
    {
        OnSkill(0);
    }

    void OnSkill_2()
    {
        OnSkill(1);
    }

    void OnSkill_3()
    {
        OnSkill(2);
    }

    void OnSkill_4()
    {
        OnSkill(3);
    }

    void OnSkill_5()
    {
        OnSkill(4);
    }

    void OnSkill_6()
    {
        OnSkill(5);
    }

    void OnSkill_7()
    {
        OnSkill(6);
    }

    void OnSkill_8()
    {
        OnSkill(7);
    }

    void OnSkill_9()
    {
        OnSkill(8);
    }

    void OnSkill_10()
    {
        OnSkill(9);
    }

    void OnSkill_11()
    {
        OnSkill(10);
    }

    void OnSkill_12()
    {
        OnSkill(11);
    }

    /// <summary>
    /// The price of the next level comes from the upgrade formula at the current level plus one. A
    /// shortfall opens the exchange dialog, priced in coins as the deficit divided by
    /// StarsForMCoin, rounded up. For example, a price of 250 with 100 stars and a rate of 100
    /// leaves a deficit of 150, so 150 / 100 = 1 plus 1 for the remainder gives 2 coins.
    /// </summary>
    void OnUp()
    {
        SkillData skillData = SkillButtons[_SelectedSkill].SkillData;
        HeroSkillConfig heroSkillConfig = SkillButtons[_SelectedSkill].HeroSkillConfig;

        _StarsCost = (int)heroSkillConfig.UpgradeCost.GetValue(skillData.Level + 1);

        if (Profile.Instance.Stars >= _StarsCost)
        {
            SoundManager.Play(SoundName.BuyItem);

            UpgradeSkill();
        }
        else
        {
            SoundManager.Play(SoundName.Click);

            var exchangeDlg = GameAPI.Instance.GetDialog(DialogName.Exchange) as ExchangeDlg;
            exchangeDlg.Caption.Text = Localization.Get(StringName.BuyStarsTitle);

            var costDiff = _StarsCost - Profile.Instance.Stars;

            exchangeDlg.StarCost.Text = costDiff.ToString();
            _MCoinsCost = costDiff / DataBase.CommonConfig.StarsForMCoin;

            if (costDiff % DataBase.CommonConfig.StarsForMCoin != 0)
                _MCoinsCost++;

            exchangeDlg.MCoinCost.Text = _MCoinsCost.ToString();

            // Both handlers detach through ConfirmationShopDlgSignOut, so opening the dialog again
            // does not stack handlers.
            exchangeDlg.OKEvent += OnConfirmationShopOK;
            exchangeDlg.CloseEvent += OnConfirmationShopCancel;
            exchangeDlg.Show();
        }
    }

    void OnConfirmationShopCancel()
    {
        ConfirmationShopDlgSignOut();
    }

    void ConfirmationShopDlgSignOut()
    {
        var exchangeDlg = GameAPI.Instance.GetDialog(DialogName.Exchange) as ExchangeDlg;
        exchangeDlg.OKEvent -= OnConfirmationShopOK;
        exchangeDlg.CloseEvent -= OnConfirmationShopCancel;
    }  

    /// <summary>
    /// Relies on _StarsCost and _MCoinsCost set by the OnUp call that opened the dialog. After
    /// charging coins, stars are set to exactly the price, so UpgradeSkill's check passes and
    /// leaves zero stars. Too few coins leads to the bank instead.
    /// </summary>
    void OnConfirmationShopOK()
    {
        ConfirmationShopDlgSignOut();

        if (Profile.Instance.MCoins >= _MCoinsCost)
        {
            SoundManager.Play(SoundName.BuyItem);

            Profile.Instance.MCoins -= _MCoinsCost;
            UpdateGold();
            Profile.Instance.Stars = _StarsCost;
            UpgradeSkill(); 

            var skdata = SkillButtons[_SelectedSkill].SkillData;
            Statistics.UseMCoins(skdata.Skill, _MCoinsCost, skdata.Level);

        }
        else
        {
            SoundManager.Play(SoundName.Click);
            Hide();
            GameAPI.Instance.ShowDialog(DialogName.Bank);
        }
    }

    /// <summary>
    /// Refuses to run when the stored price exceeds the current stars. Otherwise it charges, raises
    /// the level by one and saves. It then redraws the button and the detail panel, rechecks
    /// availability, since dependent skills may now be learnable, and rebuilds the parameters,
    /// since a persistent skill may have changed them.
    /// </summary>
    void UpgradeSkill()
    {
        Profile profile = Profile.Instance;

        if (_StarsCost > profile.Stars)
        {
            Debug.LogError("Incorrect upgrade");
            return;
        }

        SkillData skillData = SkillButtons[_SelectedSkill].SkillData;
 
        profile.Stars -= _StarsCost;
        Statistics.UseStars(skillData.Skill, _StarsCost);
        UpdateSilver(); 
        skillData.Level++;

        Profile.Instance.Save();
        SkillButtons[_SelectedSkill].UpdateData(skillData);
        SelectSkill(_SelectedSkill);
        UpdateSkillsAvailability();

        UpdateParams();
    }

    /// <summary>
    /// With a fixed price of 0, the check always passes. Each skill goes back to its default level
    /// and refunds the difference between the upgrade formula's cumulative sums at its current
    /// level and at its default. The refund is added to the profile after the save call.
    /// </summary>
    void OnReset()
    {
        SoundManager.Play(SoundName.Click);

        const float price = 0f; 

        if (Profile.Instance.Stars >= price)
        {
            Profile.Instance.Stars -= (int)price; 
             
            int defaultValue;
            float returnStars = 0;

            HeroSkillsConfig heroSkillsConfig = DataBase.HeroSkillsConfigs.Get(_Profile.SelectedHero);

            for (int i = 0; i < SkillButtons.Length; i++)
            {
                SkillData skillData = SkillButtons[i].SkillData;
                defaultValue = heroSkillsConfig.GetDefaultSkillValue(SkillButtons[i].SkillID);

                FormulaConfig config = SkillButtons[i].HeroSkillConfig.UpgradeCost;
                returnStars += config.GetSumm(skillData.Level) - config.GetSumm(defaultValue);

                skillData.Level = defaultValue;
                SkillButtons[i].UpdateData(skillData);
            }

            Profile.Instance.Save();
            SelectSkill(0);
            UpdateSkillsAvailability();

            Profile.Instance.Stars += (int)returnStars;
            UpdateSilver();
        }
    }

    void OnShop()
    {
        SoundManager.Play(SoundName.Click);

        Hide();
        GameAPI.Instance.ShowDialog(DialogName.Bank);
    }
     
    /// <summary>
    /// Switching back to the skills page rebuilds the hero panel; pressing the active tab does
    /// nothing.
    /// </summary>
    void OnSkills()
    {
        SoundManager.Play(SoundName.Click);

        if (_Page != 0)
        {
            _Page = 0;
            UpdatePage();
            SelectedHeroChanged();
        }
    }

    /// <summary>
    /// On entering the chat page, input is shown when chat is available. If a connection is needed,
    /// the list is cleared and the waiting dialog stays until ChatConnectedHandler or
    /// ChatDisconnectedHandler closes it. Unavailable chat shows the error text.
    /// </summary>
    void OnChat()
    {
        SoundManager.Play(SoundName.Click);

        if (_Page != 1)
        {
            _Page = 1;
            UpdatePage();

            if (PhotonChat.Instance.IsAvailable)
            {
                ChatInput.Hide(false);
                ChatSendButton.Hide(false);
                ChatError.Hide(true);

                if (PhotonChat.Instance.RequireConnect)
                {
                    ChatScrollList.ClearList(true);
                    ShowConnectionDlg();
                    PhotonChat.Instance.Connect();
                }
            }
            else
            {
                HideChat();
            }
             
        }
    }

    void OnNews()
    {
        SoundManager.Play(SoundName.Click);

        if (_Page != 2)
        {
            _Page = 2;
            UpdatePage();
            SetupNews();
        }
    }

    void OnEnterInInput()
    {
        OnSendChatMessage();
    }

    /// <summary>
    /// The message is trimmed, so text that is empty or only whitespace is not sent; the input
    /// clears only after a send.
    /// </summary>
    void OnSendChatMessage()
    {
        SoundManager.Play(SoundName.Click);

        string message = ChatInput.Text.Trim();

        if(message != string.Empty)
        {
            PhotonChat.Instance.SendChatMessage(message);
            ChatInput.Text = string.Empty;
        } 
    }

    void SubscribeToChat()
    {
        PhotonChat.Instance.GetMessageEvent += GetMessageHandler;
        PhotonChat.Instance.ConnectedEvent += ChatConnectedHandler;
        PhotonChat.Instance.DisconnectedEvent += ChatDisconnectedHandler;
    }

    void UnsubscribeFromChat()
    {
        PhotonChat.Instance.GetMessageEvent -= GetMessageHandler;
        PhotonChat.Instance.ConnectedEvent -= ChatConnectedHandler;
        PhotonChat.Instance.DisconnectedEvent -= ChatDisconnectedHandler;
    }  

    void ChatConnectedHandler()
    {
        HideConnectionDlg();
    }

    void ChatDisconnectedHandler()
    {
        HideConnectionDlg();
        HideChat();
    }

    void HideChat()
    {
        ChatInput.Hide(true);
        ChatSendButton.Hide(true);
        ChatScrollList.ClearList(true);
        ChatError.Hide(false);
        ChatError.Text = Localization.Get(StringName.ChatUnavailable);
    }

    /// <summary>
    /// Applies the config's length limit and clears the input. Stored messages are requested only
    /// when chat is available and already connected, and they arrive through GetMessageHandler.
    /// </summary>
    void UpdateChat()
    {
        SubscribeToChat(); 

        ChatInput.maxLength = Config.Data.Chat.MaxChars;
        ChatInput.Text = string.Empty; 

        if (!PhotonChat.Instance.IsAvailable || PhotonChat.Instance.RequireConnect)
            return;

        ChatScrollList.ClearList(true);
        PhotonChat.Instance.RequestFill();
    }

    /// <summary>
    /// New messages go to the top at index 0. Once the count exceeds MaxMessages, the item at index
    /// MaxMessages is taken out without being destroyed and reused. With MaxMessages 50, the list
    /// grows to 51 items, then each new message recycles the item at index 50, so it stays at 51.
    /// </summary>
    void GetMessageHandler(string id, string name, string message)
    {
        IUIListObject item = null;

        if (ChatScrollList.Count > Config.Data.Chat.MaxMessages)
        {
            item = ChatScrollList.GetItem(Config.Data.Chat.MaxMessages);
            ChatScrollList.RemoveItem(Config.Data.Chat.MaxMessages, false);
        }

        if (item == null)
        {
            GameObject go = Instantiate(ChatPanelPrefab) as GameObject;
            item = go.GetComponent<UIListItemContainer>();
            go.transform.localPosition = Vector3.zero;
        }
         
        var panel = (item.gameObject).GetComponent<UIChatPanel>();
        panel.Setup(name, id, message);

        var uiList = item as UIListItemContainer;
        uiList.Start();
        ChatScrollList.InsertItem(item, 0);
        ChatScrollList.ScrollToItem(item, 0);
    }

    /// <summary>
    /// Makes the news list as long as the news data, destroying surplus items from the end or
    /// adding new ones. It then fills every item, repositions them and scrolls to the top. Null
    /// news leaves the list as it is.
    /// </summary>
    void SetupNews()
    {
        if (Config.News == null)
            return;

        var news = Config.News.Get();

        if (NewsScrollList.Count > news.Count)
        {
            for (int i = NewsScrollList.Count - 1; i >= news.Count; i--)
            {
                NewsScrollList.RemoveItem(i, true);
            }
        }
        else if (NewsScrollList.Count < news.Count)
        {
            int itemsToAdd = news.Count - NewsScrollList.Count;

            for (int  i = 0;  i < itemsToAdd;  i++)
            {
                GameObject go = Instantiate(NewsPanelPrefab) as GameObject;
                go.transform.localPosition = Vector3.zero;
                UIListItemContainer item = go.GetComponent<UIListItemContainer>();
                item.Start();
                NewsScrollList.AddItem(item); 
            }
        }

        for (int i = 0; i < news.Count; i++)
        {
            var panel = NewsScrollList.GetItem(i).gameObject.GetComponent<UINewsPanel>();
            panel.Setup(news[i]);
        }

        NewsScrollList.RepositionItems();
        NewsScrollList.ScrollToItem(0, 0f);  
    }

    /// <summary>
    /// The active tab is drawn white at 1.2 scale and the others gray at normal scale. Only the
    /// active page object stays enabled. PageBtns must be at least as long as Pages.
    /// </summary>
    private void UpdatePage()
    {
        for (int i = 0; i < Pages.Length; i++)
        {
            PageBtns[i].spriteText.SetColor(i != _Page ? Color.gray : Color.white);
            PageBtns[i].spriteText.transform.localScale = i != _Page ? new Vector3(1, 1, 1) : new Vector3(1.2f, 1.2f, 1f);

            Pages[i].SetActive(i == _Page);
        }
    }

    enum ParseResult
    {
        None,
        Success,
        Failed,
    }

    /// <summary>
    /// Connects to the master server only when Photon is not already connected; otherwise it goes
    /// straight to OnConnected.
    /// </summary>
    void StartMultiplayer()
    {
        PhotonNetwork.offlineMode = false;

        if (!PhotonNetwork.connected)
        {
            Connect();
        }
        else
        {
            OnConnected();
        }
    }

    /// <summary>
    /// The connection result comes back through the by-name Photon callbacks below, such as
    /// OnJoinedLobby or OnFailedToConnectToPhoton.
    /// </summary>
    void Connect()
    {
        PhotonNetwork.player.name = Profile.Instance.Name;

        PhotonNetwork.offlineMode = false;
         
        ShowConnectionDlg();
        Debug.Log("Connecting to: " + Config.Server.Address);
        PhotonNetwork.ConnectToMaster(Config.Server.Address, Config.Server.Port, Config.AppID, Config.ClientVersion);
    }

    void OnJoinedLobby()
    {
        Debug.Log("MainMenu::OnJoinedLobby");
        OnConnected();
    }

    void OnConnectedToPhoton()
    {
        Debug.Log("MainMenu::OnConnectedToPhoton");
    }

    /// <summary>
    /// The retry goes through OnReconnect, which retries only the Photon connection.
    /// </summary>
    void OnFailedToConnectToPhoton()
    {
        Debug.Log("MainMenu::OnFailedToConnectToPhoton");
        HideConnectionDlg();

        ShowConnectionFailedMessage(OnReconnect); 
    }

    void OnReconnect()
    {
        if (!PhotonNetwork.connected)
        {
            Connect();
        }
        else
        {
            OnConnected();
        }
    }

    /// <summary>
    /// Sets this player's properties first. Without a match type, the room list dialog opens;
    /// otherwise a random room is joined with that match type as the lobby filter. Photon's
    /// expected player count of 0 accepts any room size, and the result comes back through
    /// OnJoinedRoom or OnPhotonRandomJoinFailed.
    /// </summary>
    void OnConnected()
    {
        InitPlayerProperties();  

        if (Config.Data.Match == MatchType.None)
        {
            HideConnectionDlg();

            Hide(); 
            GameAPI.Instance.GetDialog(DialogName.SelectRoom).Show();
        }
        else
        {
            Hashtable roomProp = new Hashtable();
            roomProp.Add(RoomProperties.MatchType, Config.Data.Match);
            PhotonNetwork.JoinRandomRoom(roomProp, 0);
        }
    }

    /// <summary>
    /// Replaces the property set with a fresh one: a Neutral team, the level not yet loaded, the
    /// selected hero with its skills serialized as XML, and the profile ID.
    /// </summary>
    void InitPlayerProperties()
    {
        Hashtable props = new Hashtable();
        props.Add(PlayerProperties.PlayerType, PlayerType.Player);
        props.Add(PlayerProperties.Slot, byte.MaxValue);
        props.Add(PlayerProperties.LevelLoaded, false); 
        props.Add(PlayerProperties.Team, TeamType.Neutral);
        props.Add(PlayerProperties.Hero, Profile.Instance.SelectedHero);
        props.Add(PlayerProperties.Skills, XML.SerializeToString(Profile.Instance.SelectedHeroSkills));
        props.Add(PlayerProperties.ID, ParseLogger.ProfileID);
        PhotonNetwork.player.SetCustomProperties(props);
    }

    void ShowConnectionDlg()
    {
        WaitingResponseDlg dlg = GameAPI.Instance.GetDialog(DialogName.WaitingResponse) as WaitingResponseDlg;
        dlg.Show(Localization.Get(StringName.ConnectionToServer));
    }

    void HideConnectionDlg()
    {
        WaitingResponseDlg dlg = GameAPI.Instance.GetDialog(DialogName.WaitingResponse) as WaitingResponseDlg;
        dlg.Hide();
    }

    void OnPhotonMaxCccuReached()
    {
        Debug.Log("MainMenu::OnPhotonMaxCccuReached");
    }

    void OnDisconnectedFromPhoton()
    {
        Debug.Log("MainMenu::OnDisconnectedFromPhoton");
        HideConnectionDlg();
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        HideConnectionDlg();
        MessageDlg dlg = GameAPI.Instance.GetDialog(DialogName.Message) as MessageDlg;
        dlg.Show(Localization.Get(StringName.NoServers), Localization.Get(StringName.NoServersMessage));
    }

    //Создает комнату без фильтров. Это означает что комнату могут найти только те, у кого такие же самые фильтры
    void CreateRoom()
    {
        // MatchType is exposed to the lobby so the filtered JoinRandomRoom in OnConnected can find
        // the room. The room is named after the profile name.
        Hashtable roomProp = new Hashtable();
        roomProp.Add(RoomProperties.MatchType, Config.Data.Match);
        roomProp.Add(RoomProperties.Players, string.Empty);
        roomProp.Add(RoomProperties.Host, PhotonNetwork.player.name);

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isVisible = true; //делает комнату видимой для того, чтобы её можно было найти
        roomOptions.isOpen = true; //позволяет войти в комнату
        roomOptions.maxPlayers = Config.MaxPlayers; //максимальное количество игроков
        roomOptions.customRoomProperties = roomProp; //значения фильтров для комнаты
        roomOptions.customRoomPropertiesForLobby = new string[] { RoomProperties.MatchType }; //имена фильтров комнаты

        string name = Profile.Instance.Name;
        PhotonNetwork.CreateRoom(name, roomOptions, TypedLobby.Default);
    }

    public static string GetTimestamp() //Uhh, i haven't seen a millisecond timestamp-function yet. So yeah, long is correct.
    {
        // Milliseconds since the Unix epoch in UTC, as a decimal string; 1.5 seconds after the
        // epoch gives "1500".
        return ((long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // Photon passes the error code and message as the first two entries; fewer entries are
        // logged without them.
        if (codeAndMsg.Length >= 2)
        {
            Debug.Log("OnPhotonCreateRoomFailed code:" + codeAndMsg[0].ToString() + ", " + codeAndMsg[1].ToString());
        }
        else
        {
            Debug.Log("OnPhotonCreateRoomFailed no code");
        }

        HideConnectionDlg();
         
        ShowConnectionFailedMessage(OnReconnect); 
    }

    /// <summary>
    /// Swaps this dialog for the random-room dialog, passing the configured match type.
    /// </summary>
    void OnJoinedRoom()
    {
        HideConnectionDlg();
        Hide(); 

        RoomDlg roomDlg = GameAPI.Instance.GetDialog(DialogName.RandomRoom) as RoomDlg;
        roomDlg.Show(Config.Data.Match);

    }

    void OnCreatedRoom()
    {   
    } 

    /// <summary>
    /// Opens options over the menu without hiding it, unlike the shop and ratings handlers, which
    /// hide it first.
    /// </summary>
    void OnOptions()
    {
        SoundManager.Play(SoundName.Click);

        Statistics.OptionsPressed();

        GameAPI.Instance.ShowDialog(DialogName.Options);
       
    }

    void OnRatings()
    {
        SoundManager.Play(SoundName.Click);

        Hide();
        GameAPI.Instance.ShowDialog(DialogName.Raiting);
    }
}
