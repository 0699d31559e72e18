using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomDlg : Dialog
{
    private const int MAX_MESSAGES = 20;
    public PhotonView NetView;
    public SpriteText RoomNameText;
    public SpriteText PingText;
    public UIButton StartServerButton;
    public UITextField ChatInput;
    public UIButton ChatSendBtn;
    public UIScrollList ScrollList;
    public GameObject ChatMessageItemPrefab;
    public UIRoomHeroPanel[] HeroPanelsLeft;
    public UIRoomHeroPanel[] HeroPanelsRight;
    public UIRoomHeroBtn[] HeroButtons;
    public SpriteText BlueTeam;
    public SpriteText RedTeam;
    public SpriteText BlueTeamPower;
    public SpriteText RedTeamPower;
    public SpriteText PowerLabel;
    public SpriteText TimeLabel;
    public UIButton BackBtn;
    public GameObject PowerBar;

    static TeamType _BotJoinTeam;
    static byte _BotJoinSlot = byte.MaxValue;
    static int _BotJoinTime = int.MinValue;
    static MatchType _MatchType;

    bool _GameStarted;
    int _LastUpdateTime = -1;

    Color RED_COLOR = new Color(0.39f, 0.12f, 0.13f, 1.0f);
	
    protected override void Awake() {
        base.Awake();
        StartServerButton.OnClick += OnStartGame;
        ChatSendBtn.OnClick += OnSendMessage;
        for (int i = 0; i < HeroPanelsLeft.Length; i++) {
            HeroPanelsLeft[i].OnChangeTeamRequest += OnChangeTeamRequest;
            HeroPanelsLeft[i].OnKickRequest += OnKickRequest;
        }
        for (int i = 0; i < HeroPanelsRight.Length; i++) {
            HeroPanelsRight[i].OnChangeTeamRequest += OnChangeTeamRequest;
            HeroPanelsRight[i].OnKickRequest += OnKickRequest;
        }
        for (int i = 0; i < HeroButtons.Length; i++) {
            HeroButtons[i].Button.OnClick += OnSwitchHero;
        }
    }

    void OnSendMessage(int id) {
        if (string.IsNullOrEmpty(ChatInput.Text)) {
            return;
        }
        string text = ChatInput.Text.Trim();
                NetView.RPC("RPC_Chat", PhotonTargets.All, text);
        ChatInput.Text = string.Empty;
    }

    [RPC]
    public void RPC_Chat(string msg, PhotonMessageInfo info) {
        bool playerInOurTeam = IsPlayerInOurTeam(info.sender.ID);
        string senderName = info.sender.name;
        if(info.sender.isMasterClient) 
            senderName += "*";
        if(playerInOurTeam)
            AddMessage(Color.green + senderName + ": " + Color.white + msg);
        else
            AddMessage(RED_COLOR + senderName + ": " + Color.white + msg);
    }

    bool IsPlayerInOurTeam(int playerID) {
        TeamType playerTeam = (TeamType)(int)PhotonNetwork.player.customProperties[PlayerProperties.Team];
        switch(playerTeam) {
            case TeamType.Blue:
                for (int i = 0; i < HeroPanelsLeft.Length; i++) {
                    if(HeroPanelsLeft[i] != null && HeroPanelsLeft[i].Player != null && HeroPanelsLeft[i].Player.ID == playerID)
                        return true;
                }
                return false;
            case TeamType.Red:
                for (int i = 0; i < HeroPanelsRight.Length; i++) {
                    if(HeroPanelsRight[i] != null && HeroPanelsRight[i].Player != null  && HeroPanelsRight[i].Player.ID == playerID)
                        return true;
                }
                break;
        }
        return false;
    }

    [RPC]
    public void RPC_AddChatMessage(string msg, PhotonMessageInfo info) {
        AddMessage(Color.gray + msg);
    }
    void AddMessage(string msg) {
        IUIListObject newItem = null;
        if(ScrollList.Count >= MAX_MESSAGES) {
            newItem = ScrollList.GetItem(0);
            ScrollList.RemoveItem(0, false);
        }
        if (newItem == null) {
            GameObject newObj = Instantiate(ChatMessageItemPrefab) as GameObject;
            newItem = newObj.GetComponent<UIListItemContainer>();
            newObj.transform.localPosition = Vector3.zero;
        }
        UIListItemContainer lic = newItem as UIListItemContainer;
        lic.Text = msg;
        lic.Start();

        ScrollList.AddItem(newItem.gameObject);
        ScrollList.ScrollToItem(newItem);
    }

    void OnStartGame(int obj) {
        if (!PhotonNetwork.isMasterClient) {
            Debug.LogWarning("Player is not master client!");
            return;
        }

        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;

        NetView.RPC("RPC_StartGame", PhotonTargets.All, "World");
    }
    [RPC]
    public void RPC_StartGame(string levelName) {
        Debug.Log("RPC_StartGame " + levelName);
        if (_GameStarted) return;
        _GameStarted = true;
        UIManager.instance.blockInput = true;
        StartServerButton.Hide(true);
        ChatSendBtn.Hide(true);
        ChatInput.Hide(true);
        BackBtn.Hide(true);
        for (int i = 0; i < HeroPanelsLeft.Length; i++) {
            HeroPanelsLeft[i].Disable();
        }
        for (int i = 0; i < HeroPanelsRight.Length; i++) {
            HeroPanelsRight[i].Disable();
        }
        for (int i = 0; i < HeroButtons.Length; i++) {
            HeroButtons[i].Disable();
        }

        StartCoroutine(LoadGame(levelName));
    }

    IEnumerator LoadGame(string levelName) {
        AddMessage(RED_COLOR + Localization.Get(StringName.GameStartsMsg, 3));
        SoundManager.Play(SoundName.Click);
        yield return new WaitForSeconds(1.0f);
        AddMessage(RED_COLOR + "2...");
        SoundManager.Play(SoundName.Click);
        yield return new WaitForSeconds(1.0f);
        AddMessage(RED_COLOR + "1...");
        SoundManager.Play(SoundName.Click);
        yield return new WaitForSeconds(1.0f);
        AddMessage(RED_COLOR + Localization.Get(StringName.GameStart));
        
        PhotonNetwork.isMessageQueueRunning = false;
        BelnotiaCommunication.StartBattle();
        LoaderScene.LoadLevel(levelName);
    }

    public override void Init() {
        base.Init();
        _DialogName = DialogName.Room;

        RedTeam.Text = Localization.Get(StringName.RedTeam);
        BlueTeam.Text = Localization.Get(StringName.BlueTeam);
		PowerLabel.Text = Localization.Get(StringName.PowerLabel);
    }

    public override void Show() {
        base.Show();
        Debug.LogError("Use void Show(MatchType)");
        GoToMainMenu();
    }
    public void Show(MatchType matchType) {
        if (PhotonNetwork.isMasterClient) {
            PhotonNetwork.sendRate = Config.Data.ServerSendRate;
            PhotonNetwork.sendRateOnSerialize = Config.Data.ServerSendRateOnSerialize;
        }
        _MatchType = matchType;
        _BotJoinTime = int.MinValue;
        base.Show();
        if (MatchType == MatchType.MirrorPick) {
			TimeLabel.Hide(true);
        }
        else {
            PowerBar.SetActive(Config.Data.ShowPower);
        }

        ClearPlayers();
        PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
        PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
        Config.PVP = true;
        ChatInput.Text = string.Empty;
        ScrollList.Start();
        ScrollList.PositionItems();
        ScrollList.ScrollToItem(0, 0);

        if (!PhotonNetwork.connected) {
            Debug.Log("Connection not established!");
            GoToMainMenu();
            return;
        }

        if (!PhotonNetwork.inRoom) {
            Debug.Log("Player not in a room!");
            GoToMainMenu();
        }
        else {
            if (!PhotonNetwork.player.isMasterClient) {
                PhotonNetwork.FetchServerTimestamp();
            }
                OnEnterRoom();
        }
    }

    private void GoToMainMenu() {
        Hide();
        GameAPI.Instance.GetDialog(DialogName.MainMenu).Show();
    }

    void OnEnterRoom() {
#if UNITY_EDITOR
        RoomNameText.Text = PhotonNetwork.room.name;
#else
        RoomNameText.Text = Localization.Get(StringName.RandomRoomTitle);
#endif
        if (HeroButtons.Length > 0) {
            for (int i = 0; i < HeroButtons.Length - 1; i++) {
                HeroButtons[i].Setup(GUIHelper.GetHeroType(i));
            }
            HeroButtons[HeroButtons.Length - 1].Setup(HeroType.None);
        }

        if (PhotonNetwork.player.isMasterClient) {
            OnPhotonPlayerConnected(PhotonNetwork.player);
        }
        else {
            UpdatePlayers();
        }
    }

    public override void Hide() {
        ScrollList.ClearList(true);
        PhotonNetwork.SendMonoMessageTargets = null;
        base.Hide();
    }

    void OnSwitchHero(int heroId) {
        HeroType hero = (HeroType)heroId;
        string skillData;
        if (hero == HeroType.None) {
            skillData = string.Empty;
        }
        else {
            skillData = XML.SerializeToString(Profile.Instance.GetHero(hero).Skills);
        }
        NetView.RPC("RPC_RequestChangeHero", PhotonTargets.MasterClient, PhotonNetwork.player.ID, (int)hero, skillData);
    }
    void OnLeftRoom() {
        _BotJoinTime = int.MinValue;
        if (!PhotonNetwork.connected) return;
        PhotonPlayer player = PhotonNetwork.player;
        player.customProperties[PlayerProperties.Slot] = byte.MaxValue;
        player.customProperties[PlayerProperties.Team] = TeamType.Neutral;
        player.customProperties[PlayerProperties.Hero] = HeroType.None;
        player.SetCustomProperties(player.customProperties);
        Hide();
        if (MatchType == MatchType.UnlimitedPick) {
            GameAPI.Instance.GetDialog(DialogName.MainMenu).Show();
        }
        else {
            GameAPI.Instance.GetDialog(DialogName.SelectRoom).Show();
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer player) {
        Debug.Log("RoomDlg | OnPhotonPlayerConnected " + player.name);

        if (PhotonNetwork.player.isMasterClient) {
            NetView.RPC("RPC_AddChatMessage", PhotonTargets.All, string.Format(Localization.Get(StringName.ChatPlayerJoinRoomMessage), player.name));

            int maxPlayersInTeam = PhotonNetwork.room.maxPlayers / 2;
            
            int countOfBlue = GetPlayerCountInTeam(TeamType.Blue);
            int countOfRed = GetPlayerCountInTeam(TeamType.Red);
            
            int countOfBlueReal = countOfBlue - GetBotCountInTeam(TeamType.Blue);
            int countOfRedReal = countOfRed - GetBotCountInTeam(TeamType.Red);
            if (countOfBlueReal == countOfRedReal || countOfBlue == maxPlayersInTeam || countOfRed == maxPlayersInTeam) {
                countOfBlueReal = countOfBlue;
                countOfRedReal = countOfRed;
            }
            TeamType playerTeam = countOfBlueReal <= countOfRedReal ? TeamType.Blue : TeamType.Red;
            byte slot = GetFirstFreeSlot(playerTeam);

            player.customProperties[PlayerProperties.Slot] = slot;
            player.customProperties[PlayerProperties.Team] = playerTeam;
            if (MatchType == MatchType.MirrorPick) {
                player.customProperties[PlayerProperties.Hero] = HeroType.None;
            }
            player.SetCustomProperties(player.customProperties);

            UpdateRoomProperties();
        }
    }

    void StartGameOrWaitBot() {
        string roomPlayers = (string)PhotonNetwork.room.customProperties[RoomProperties.Players];
        RoomPlayerInfo[] players = XML.DeserializeFromString<RoomPlayerInfo[]>(roomPlayers);
        if (PhotonNetwork.room.maxPlayers == players.Length) {
            OnStartGame(0);
            return;
        }
        
        if(!Config.Data.BotsEnabled) {
            return;
        }
        
        int maxPlayersInTeam = PhotonNetwork.room.maxPlayers / 2;

        int countOfBlue = GetBotCountInTeam(TeamType.Blue);
        int countOfRed = GetBotCountInTeam(TeamType.Red);

        int countOfBlueReal = GetPlayerCountInTeam(TeamType.Blue);
        int countOfRedReal = GetPlayerCountInTeam(TeamType.Red);
        if (countOfBlue == countOfRed || countOfBlueReal == maxPlayersInTeam || countOfRedReal == maxPlayersInTeam) {
            countOfBlue = countOfBlueReal;
            countOfRed = countOfRedReal;
        }
        TeamType playerTeam = countOfBlue <= countOfRed ? TeamType.Blue : TeamType.Red;

        _BotJoinTeam = playerTeam;
        _BotJoinSlot = GetFirstFreeSlot(playerTeam);
        _BotJoinTime = (int)PhotonNetwork.time + (int)Config.WaitingTime;
        
        NetView.RPC("RPC_BotWaitTime", PhotonTargets.OthersBuffered, (byte)BotJoinTeam, BotJoinSlot, BotJoinTime);

        if (GetBotCountInTeam(TeamType.Red) + GetBotCountInTeam(TeamType.Blue) > 0) {
            Debug.Log("Adding Bot cause count is higher than 1");
            AddBot();
        }
    }

    void AddBot() {
        _BotJoinTime = int.MinValue;

        RoomPlayerInfo bot = new RoomPlayerInfo();
        bot.ID = 0;
        bot.IsBot = true;
        bot.Slot = BotJoinSlot;
        bot.Team = BotJoinTeam;
        bot.Hero = ChooseAIHero(BotJoinTeam);
        bot.SkillPoints = CalcAISkillPoints(BotJoinTeam, bot.Hero);
        
        RoomPlayerInfo[] players = XML.DeserializeFromString<RoomPlayerInfo[]>((string)PhotonNetwork.room.customProperties[RoomProperties.Players]);
        RoomPlayerInfo[] result = new RoomPlayerInfo[players.Length + 1];
        for (int i = 0; i < players.Length; i++) {
            result[i] = players[i];
        }
        result[players.Length] = bot;
        PhotonNetwork.room.customProperties[RoomProperties.Players] = XML.SerializeToString(result);
        PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
    }

    int CalcAISkillPoints(TeamType botJoinTeam, HeroType hero) {
        RoomPlayerInfo enemy;
        int maxPlayersInTeam = PhotonNetwork.room.maxPlayers / 2;

        int countPoints = 0, countEnemies = 0;
        int playerCount = 0;

        TeamType enemyTeam = botJoinTeam == TeamType.Blue ? TeamType.Red : TeamType.Blue;
        for (int i = 0; i < maxPlayersInTeam; i++) {
            enemy = SearchPlayer(botJoinTeam, i);
            if (enemy != null) {
                countPoints += enemy.SkillPoints;
                playerCount++;
            }
        }

        for (int i = 0; i < maxPlayersInTeam; i++) {
            enemy = SearchPlayer(enemyTeam, i);
            if (enemy != null) {
                countEnemies += enemy.SkillPoints;
                playerCount++;
            }
        }

        if (playerCount == 0) {
            return 1;
        }
        
        int avPoints = (countPoints + countEnemies) / playerCount;

        if (countPoints >= countEnemies) {
            return avPoints;
        }
        else {
            return Mathf.Clamp(countEnemies - countPoints, 1, DataBase.HeroSkillsConfigs.Get(hero).TotalSkillPoints);
        }
    }

    private HeroType ChooseAIHero(TeamType team) {
        HeroType[] herosTypes = new HeroType[] { HeroType.Dasha, HeroType.Lara, HeroType.VDV };
        return herosTypes[Random.Range(0, herosTypes.Length)];
    }

    static MatchType MatchType { get {return _MatchType;}}

    public static RoomPlayerInfo[] GetRoomPlayers() {
        string roomPlayers = (string)PhotonNetwork.room.customProperties[RoomProperties.Players];
        if (string.IsNullOrEmpty(roomPlayers)) {
            return new RoomPlayerInfo[0];
        }
        return XML.DeserializeFromString<RoomPlayerInfo[]>(roomPlayers);
    }

    public static int GetPlayerCountInTeam(TeamType team) {
        int playerCount = 0;
        RoomPlayerInfo[] players = GetRoomPlayers();
        for (int i = 0; i < players.Length; i++) {
            if (players[i].Team == team) {
                playerCount++;
            }
        }
        return playerCount;
    }

    public int GetBotCountInTeam(TeamType team) {
        int playerCount = 0;
        RoomPlayerInfo[] players = GetRoomPlayers();
        for (int i = 0; i < players.Length; i++) {
            if (players[i].IsBot && players[i].Team == team) {
                playerCount++;
            }
        }
        return playerCount;
    }

    public static byte GetFirstFreeSlot(TeamType team) {
        int maxPlayersInTeam = PhotonNetwork.room.maxPlayers / 2;
        for (byte i = 0; i < maxPlayersInTeam; i++) {
            if (SearchPlayer(team, i) == null) {
                return i;
            }
        }
        return byte.MaxValue;
    } 

    void OnDisconnectedFromPhoton() {
        Debug.Log("World::OnDisconnectedFromPhoton");
        Hide();
        GameAPI.Instance.ShowDialog(DialogName.MainMenu);
    }

    void OnPhotonMaxCccuReached() {
        Debug.LogError("SelectRoomDlg::OnPhotonMaxCccuReached");
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        OnClose();
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player) {
        Debug.Log("RoomDlg | OnPhotonPlayerDisconnected " + player.name);

        if (!PhotonNetwork.isMasterClient) {
            return;
        }

        NetView.RPC("RPC_AddChatMessage", PhotonTargets.All, string.Format(Localization.Get(StringName.ChatPlayerLeaveRoomMessage), player.name));
        
        if (MatchType == MatchType.UnlimitedPick) {
            string roomPlayers = (string)PhotonNetwork.room.customProperties[RoomProperties.Players];

            RoomPlayerInfo[] players = XML.DeserializeFromString<RoomPlayerInfo[]>(roomPlayers);
            for (int i = 0; i < players.Length; i++) {
                if (players[i].IsBot) {
                    continue;
                }
                PhotonPlayer p = PhotonPlayer.Find(players[i].ID);
                if (p == null) {
                    players[i].IsBot = true;
                    players[i].ID = 0;
                }
            }
            PhotonNetwork.room.customProperties[RoomProperties.Players] = XML.SerializeToString(players);

        }

        UpdateRoomProperties();
    }

    public void OnClose() {
        if (MatchType == MatchType.MirrorPick) {
            PhotonNetwork.LeaveRoom();
        }
        else {
            PhotonNetwork.Disconnect();
        }
    }

    void Update() {
        if (_GameStarted) return;
        if (_LastUpdateTime != (int)Time.time) {
            TimeLabel.Text = CommonUtils.ConvertTimeToString(Mathf.Max(Mathf.Ceil(_BotJoinTime - (float)PhotonNetwork.time), 0f));
            if (PhotonNetwork.player.isMasterClient && MatchType == MatchType.UnlimitedPick && PhotonNetwork.room.open && _BotJoinTime != int.MinValue && _BotJoinTime < PhotonNetwork.time) {
                AddBot();
            }
            PingText.Text = PhotonNetwork.GetPing() + "ms";
            _LastUpdateTime = (int)Time.time;
        }
    }

    public void OnEnterInInput() {
        OnSendMessage(-1);
    }

    void RefreshHeroSelectors() {
        for (int i = 0; i < HeroButtons.Length; i++) {
            HeroButtons[i].Refresh();
        }
    }

    void UpdatePlayers() {
        UIRoomHeroPanel heroPanel;
        int points = 0;
        for (int i = 0; i < HeroPanelsLeft.Length; i++) {
            heroPanel = HeroPanelsLeft[i];
            heroPanel.Setup(SearchPlayer(TeamType.Blue, i), MatchType, i, TeamType.Blue);
            points += heroPanel.SkillsPoints;
        }
        BlueTeamPower.Text = points.ToString();

        points = 0;
        for (int i = 0; i < HeroPanelsRight.Length; i++) {
            heroPanel = HeroPanelsRight[i];
            heroPanel.Setup(SearchPlayer(TeamType.Red, i), MatchType, i, TeamType.Red);
            points += heroPanel.SkillsPoints;
        }
        RedTeamPower.Text = points.ToString();

        UpdateReadyState();
        RefreshHeroSelectors();
    }

    void ClearPlayers() {
        UIRoomHeroPanel heroPanel;
        int points = 0;
        for (int i = 0; i < HeroPanelsLeft.Length; i++) {
            heroPanel = HeroPanelsLeft[i];
            heroPanel.Setup(null, MatchType, i, TeamType.Blue);
        }
        BlueTeamPower.Text = points.ToString();

        points = 0;
        for (int i = 0; i < HeroPanelsRight.Length; i++) {
            heroPanel = HeroPanelsRight[i];
            heroPanel.Setup(null, MatchType, i, TeamType.Red);
        }
        RedTeamPower.Text = points.ToString();
    }

    void UpdateReadyState() {
        if (!PhotonNetwork.player.isMasterClient || MatchType != MatchType.MirrorPick) {
			StartServerButton.gameObject.SetActive(false);
            return;
        }
		
        bool showButton = true;

        PhotonPlayer[] players = PhotonNetwork.playerList;

        for (int i = 0; i < players.Length; i++) {
            var cp = players[i].customProperties;
            if ((PlayerType)cp[PlayerProperties.PlayerType] != PlayerType.Human) {
                continue;
            }

            if ((TeamType)cp[PlayerProperties.Team] == TeamType.Neutral
                || (byte)cp[PlayerProperties.Slot] == byte.MaxValue
                || (HeroType)cp[PlayerProperties.Hero] == HeroType.None) {
                showButton = false;
                break;
            }
        }

        StartServerButton.gameObject.SetActive(showButton);
    }

    static RoomPlayerInfo SearchPlayer(TeamType team, int slotIndex) {
        RoomPlayerInfo[] players = null;
        string roomPlayers = (string)PhotonNetwork.room.customProperties[RoomProperties.Players];
        if (!string.IsNullOrEmpty(roomPlayers)) {
            players = XML.DeserializeFromString<RoomPlayerInfo[]>(roomPlayers);
        }

        if(players == null) {
            return null;
        }

        for (int i = 0; i < players.Length; i++) {
            if (players[i].Team == team && players[i].Slot == slotIndex) {
                return players[i];
            }
        }
        
        return null;
    }

    void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) {
        UpdatePlayers();
        if (MatchType == MatchType.UnlimitedPick && Config.Data.BotsEnabled) {
            if (PhotonNetwork.isMasterClient) {
                StartGameOrWaitBot();
            }
        }
    }

    void OnKickRequest(PhotonPlayer player) {
        PhotonNetwork.CloseConnection(player);
    }

    void OnChangeTeamRequest(PhotonPlayer player) {
        NetView.RPC("RPC_RequestChangeTeam", PhotonTargets.MasterClient, player.ID);
    }
    
    public static bool TeamHasEmptyPlace(PhotonPlayer player) {
        TeamType team = (int)player.customProperties[PlayerProperties.Team] == (int)TeamType.Red ? TeamType.Blue : TeamType.Red;
        int playerCount = GetPlayerCountInTeam(team);
        return playerCount < PhotonNetwork.room.maxPlayers / 2;
    }

    public static PhotonPlayer GetPlayerWithoutHero(TeamType team) {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; i++) {
            if((PlayerType)players[i].customProperties[PlayerProperties.PlayerType] != PlayerType.Human) {
                continue;
            }
            if ((TeamType)players[i].customProperties[PlayerProperties.Team] == team && (HeroType)players[i].customProperties[PlayerProperties.Hero] == HeroType.None) {
                return players[i];
            }
        }
        return null;
    }

    [RPC]
    void RPC_BotWaitTime(byte teamId, byte slot, int time) {
        _BotJoinTeam = (TeamType)teamId;
        _BotJoinSlot = slot;
        _BotJoinTime = time;
    }

    [RPC]
    void RPC_RequestChangeTeam(int playerID) {
        PhotonPlayer player = PhotonPlayer.Find(playerID);
        TeamType playerTeam = (TeamType)(int)player.customProperties[PlayerProperties.Team];
        TeamType newPlayerTeam = playerTeam == TeamType.Blue ? TeamType.Red : TeamType.Blue;
        
        PhotonPlayer playerFromNewTeam = GetPlayerWithoutHero(newPlayerTeam);
        if (!TeamHasEmptyPlace(player) && playerFromNewTeam == null) {
            Debug.LogWarning("RoomDlg | RPC_RequestChangeTeam for " + player.name + " declient!");
            return;
        }

        HeroType playerHero = (HeroType)player.customProperties[PlayerProperties.Hero];
        byte playerSlot = (byte)player.customProperties[PlayerProperties.Slot];
        if (TeamHasEmptyPlace(player)) {
            bool heroIsFree = HeroIsFree(newPlayerTeam, playerHero);
            if (!heroIsFree) {
                player.customProperties[PlayerProperties.Hero] = HeroType.None;
                player.customProperties[PlayerProperties.Skills] = string.Empty;
            }
            player.customProperties[PlayerProperties.Team] = newPlayerTeam;
            player.customProperties[PlayerProperties.Slot] = GetFirstFreeSlot(newPlayerTeam);
        }
        else if (playerFromNewTeam != null) {
            bool heroIsFree = HeroIsFree(newPlayerTeam, playerHero);
            if (!heroIsFree) {
                player.customProperties[PlayerProperties.Hero] = HeroType.None;
                player.customProperties[PlayerProperties.Skills] = string.Empty;
            }
            player.customProperties[PlayerProperties.Team] = newPlayerTeam;
            player.customProperties[PlayerProperties.Slot] = playerFromNewTeam.customProperties[PlayerProperties.Slot];
            playerFromNewTeam.customProperties[PlayerProperties.Team] = playerTeam;
            playerFromNewTeam.customProperties[PlayerProperties.Slot] = playerSlot;

            playerFromNewTeam.SetCustomProperties(playerFromNewTeam.customProperties);
        }
        player.SetCustomProperties(player.customProperties);

        UpdateRoomProperties();
    }

    void UpdateRoomProperties() {
        if (!PhotonNetwork.inRoom || !PhotonNetwork.isMasterClient) {
            return;
        }

        string prevRoomPlayers = (string)PhotonNetwork.room.customProperties[RoomProperties.Players];
        string prevRoomHost = (string)PhotonNetwork.room.customProperties[RoomProperties.Host];

        List<RoomPlayerInfo> newRoomPlayers = new List<RoomPlayerInfo>();

        PhotonPlayer[] players = PhotonNetwork.playerList;

        for (int i = 0; i < players.Length; i++) {
            if ((PlayerType)players[i].customProperties[PlayerProperties.PlayerType] != PlayerType.Human) {
                continue;
            }

            RoomPlayerInfo player = new RoomPlayerInfo();
            player.ID = players[i].ID;
            player.Hero = (HeroType)(int)players[i].customProperties[PlayerProperties.Hero];
            player.Team = (TeamType)(int)players[i].customProperties[PlayerProperties.Team];
            player.Slot = (byte)players[i].customProperties[PlayerProperties.Slot];
            player.IsBot = false;

            string skillsXML = (string)players[i].customProperties[PlayerProperties.Skills];
            if (!string.IsNullOrEmpty(skillsXML)) {
                player.SkillPoints = XML.DeserializeFromString<SkillDataList>(skillsXML).SpendPoints();
            }
            newRoomPlayers.Add(player);
        }

        if (!string.IsNullOrEmpty(prevRoomPlayers)) {
            RoomPlayerInfo[] prevPlayers = XML.DeserializeFromString<RoomPlayerInfo[]>(prevRoomPlayers);
            for (int i = 0; i < prevPlayers.Length; i++) {
                if (prevPlayers[i].IsBot) {
                    newRoomPlayers.Add(prevPlayers[i]);
                }
            }
        }
        
        RoomPlayerInfo[] roomPlayersArray = newRoomPlayers.ToArray();
        System.Array.Sort(roomPlayersArray);

        if (MatchType == MatchType.UnlimitedPick && newRoomPlayers.Count == PhotonNetwork.room.maxPlayers) {
            PhotonNetwork.room.open = false;
            PhotonNetwork.room.visible = false;
        }

        string roomPlayers = XML.SerializeToString(roomPlayersArray);
        if (prevRoomPlayers != roomPlayers || prevRoomHost != PhotonNetwork.masterClient.name) {
            PhotonNetwork.room.customProperties[RoomProperties.Players] = roomPlayers;
            PhotonNetwork.room.customProperties[RoomProperties.Host] = PhotonNetwork.masterClient.name;
            PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
        }
    }

    [RPC]
    void RPC_RequestChangeHero(int playerID, int hero, string skills) {
        HeroType newHero = (HeroType)hero;
        PhotonPlayer player = PhotonPlayer.Find(playerID);
        HeroType playerHero = (HeroType)(int)player.customProperties[PlayerProperties.Hero];
        TeamType team = (TeamType)(int)player.customProperties[PlayerProperties.Team];

        if (newHero == playerHero) {
            return;
        }

        switch(MatchType) {
            case MatchType.MirrorPick:
                if (HeroIsFree(team, newHero) == false) {
                    return;
                }
                break;
            case MatchType.UnlimitedPick:
                Debug.LogWarning("You cannot chfnge team!");
                return;
        }
        
        player.customProperties[PlayerProperties.Hero] = newHero;
        player.customProperties[PlayerProperties.Skills] = skills;
        player.SetCustomProperties(player.customProperties);

        UpdateRoomProperties();
    }

    public static bool HeroIsFree(TeamType team, HeroType hero) {
        if (hero == HeroType.None) {
            return true;
        }
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; i++) {
            if ((PlayerType)players[i].customProperties[PlayerProperties.PlayerType] != PlayerType.Human) {
                continue;
            }
            if ((TeamType)players[i].customProperties[PlayerProperties.Team] == team && (HeroType)players[i].customProperties[PlayerProperties.Hero] == hero) {
                return false;
            }
        }
        return true;
    }
    void OnDestroy() {
        PhotonNetwork.SendMonoMessageTargets = null;
    }

    public static TeamType BotJoinTeam {
        get { 
            return _BotJoinTeam;
        }
    }

    public static byte BotJoinSlot {
        get{ 
            return _BotJoinSlot;
        }
    }

    public static int BotJoinTime {
        get { return _BotJoinTime; }
    }
}
