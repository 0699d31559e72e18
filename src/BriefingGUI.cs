/*
 * Drives the mission briefing and result panel. The same object is shown before a mission, during
 * it as a pause screen, and after victory or defeat. Show reads BriefingState, the current mission
 * config and the hero's saved mission data, then fills in medals, task rows, replay reward text,
 * buttons and the gradient colour. It also pauses the world unless the game has ended. Initialize
 * snapshots which tasks were already done the first time it runs, so medals earned since then can
 * be marked new. Hide unpauses, and the reward button or Escape either finishes an ended mission
 * or returns to the hero GUI.
 */
using System;
using UnityEngine;
using Rpg;

public class BriefingGUI : MonoBehaviour
{
    #region fields

    public SpriteText Caption;
    public UIBriefingMedal[] Medals;
    public UITaskItem[] Tasks;
    public UIButton ReplayBtn;
    public UIButton CapitulateBtn;
    public UIButton GetRewardBtn;
    public SpriteText BtnLabel;
    public RageSpline MiddleGradient;
    public BriefingState BriefingState;
    public GameObject ReplayTask;
    public SpriteText ReplayText;
    public SpriteText ReplayReward;
    public SpriteText Title;
    public SpriteText LooseMessage;
    public SpriteText CaptionDefeat;
    public UIButton BackButton;

    /// <summary>
    /// Per-task completion copied once from saved mission data, before this session's results can
    /// change it; CompletedOnStartTaskCount holds how many of those entries were true.
    /// </summary>
    private bool[] CompletedOnStartTasks;
    private int CompletedOnStartTaskCount;
    private bool _Initialized;
    /// <summary>
    /// Authored x of the reward button, used while the mission is in progress and replaced by 0 in
    /// every other state.
    /// </summary>
    private float _GetRewardBtnPosX;
    #endregion

    #region mono

    /// <summary>
    /// Indexed in Show by the integer value of BriefingState, so the four entries must stay in the
    /// enum's order.
    /// </summary>
    private static readonly Color[] GradientColors = new[] 
    {
        new Color(0.23f, 0.38f, 0.56f, 0.7f),
        new Color(0.31f, 0.45f, 0.05f, 0.7f),
        new Color(0.48f, 0.10f, 0.10f, 0.7f),
        new Color(0.23f, 0.38f, 0.56f, 0.7f)
    };

    private void Awake()
    {
        // Captured here, before any Show call moves the button.
        _GetRewardBtnPosX = GetRewardBtn.transform.localPosition.x;
        // Centres the panel on the GUI camera in x and y while keeping the panel's own z.
        Camera camera = GameObject.Find("CameraGUI").GetComponent<Camera>();
        Vector3 position = camera.transform.position;
        position.z = transform.localPosition.z;
        transform.localPosition = position;
        GetRewardBtn.OnClick += OnOk;
        LooseMessage.Text = Localization.Get(StringName.BaseDestroyed);
        CaptionDefeat.Text = Localization.Get(StringName.Defeat);
    }

    private void OnClose()
    {
        SoundManager.Play(SoundName.Click);
        Hide();
    }

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        // Both Start and Show call this; the guard keeps the first snapshot, so a later Show still
        // compares against the state at mission start.
        if (_Initialized)
            return;

        int missionIndex = Profile.Instance.CurrentMission;
        MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(missionIndex);
        MissionQuestConfig missionQuest = mission.Quest;
        CompletedOnStartTasks = new bool[missionQuest.Tasks.Length];
        MissionData mdata = Profile.Instance.SelectedHeroData.GetMission(Profile.Instance.CurrentMission);
        CompletedOnStartTaskCount = 0;
        for (int i = 0; i != CompletedOnStartTasks.Length; ++i)
        {
            // Assumes the saved CompletedTasks has at least as many entries as the quest has
            // tasks.
            CompletedOnStartTasks[i] = mdata.CompletedTasks[i];
            if (CompletedOnStartTasks[i])
                ++CompletedOnStartTaskCount;
        }
        _Initialized = true;
    }

    public void Show()
    {
        Initialize();
        int missionIndex = Profile.Instance.CurrentMission;
        MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(missionIndex);
        MissionQuestConfig missionQuest = mission.Quest;

        SetMedals();

        // The title is hidden once the mission has ended; the Victory and Defeat cases below never
        // set its text.
        Title.Hide(IsFinished);
        ReplayBtn.gameObject.SetActive(BriefingState == BriefingState.InProgress);
        CapitulateBtn.Text = Localization.Get(StringName.Capitulation);
        CapitulateBtn.gameObject.SetActive(BriefingState == BriefingState.InProgress);
        // The reward button is centred (x = 0) when it is the only action button, and sits at its
        // authored x beside Replay and Capitulate while in progress.
        Vector3 btnPosition = GetRewardBtn.transform.localPosition;
        btnPosition.x = BriefingState != BriefingState.InProgress ? 0f : _GetRewardBtnPosX;
        GetRewardBtn.transform.localPosition = btnPosition;

        UpdateReplayTask();

        // The back button appears only in the Briefing state.
        BackButton.Hide(BriefingState != BriefingState.Briefing);

        switch (BriefingState)
        {
            case BriefingState.Briefing:
                Title.Text = Localization.Get(StringName.MissionName, Profile.Instance.CurrentMission + 1);
                Caption.Text = Localization.Get(StringName.MissionTasks);
                BtnLabel.Text = Localization.Get(StringName.InBattle);
                break;
            case BriefingState.Victory:
                Caption.Text = Localization.Get(StringName.Victory);
                BtnLabel.Text = Localization.Get(StringName.Ok);
                // Counted on every Show call made in the Victory state.
                Config.WinCount++;
                break;
            case BriefingState.Defeat:
                BtnLabel.Text = Localization.Get(StringName.Ok);
                break;
            case BriefingState.InProgress:
                Title.Text = Localization.Get(StringName.MissionName, Profile.Instance.CurrentMission + 1);
                Caption.Text = Localization.Get(StringName.MissionTasks);
                BtnLabel.Text = Localization.Get(StringName.Continue);
                break;
        }

        // Defeat swaps the caption for the defeat caption and message and deactivates every task
        // row before UpdateTasks fills them.
        SetLooseGui(BriefingState == BriefingState.Defeat);
        UpdateTasks(missionQuest);
        // The fill colour is the GradientColors entry at the state's integer value, and
        // RefreshMesh rebuilds the spline so the new colour is applied.
        MiddleGradient.SetFillColor2(GradientColors[(int)BriefingState]);
        MiddleGradient.RefreshMesh(false, false, false);

        // On defeat, rows after the first stay inactive, and the first row's text is overwritten
        // with the base-destroyed message, its mark icon set to frame 0 and its reward hidden.
        if (BriefingState == BriefingState.Defeat)
        {
            for (int i = 1; i < missionQuest.Tasks.Length; ++i)
                Tasks[i].gameObject.SetActive(false);

            var item = Tasks[0];
            item.MarkIcon.SetCurFrame(0);
            item.Description.Text = Localization.Get(StringName.BaseDestroyed);
            item.RewardText.Hide(true);
            item.RewardIcon.Hide(true);
        }

        // Pauses the world while the panel is shown, except at game end, where the world is left
        // unpaused.
        World.Instance.Pause = World.Instance.GameState != GameState.End;
        gameObject.SetActive(true);
    }

    private void UpdateReplayTask()
    {
        // The replay row appears when every medal slot is filled by saved progress, or whenever
        // the mission has ended; with 3 slots and 3 medals earned it shows even in Briefing.
        bool allTasksCompleted = Profile.Instance.SelectedHeroData.GetMission(Profile.Instance.CurrentMission).GetMedalsCount() == Medals.Length;
        allTasksCompleted = allTasksCompleted || (BriefingState == BriefingState.Victory || BriefingState == BriefingState.Defeat);
        switch (BriefingState)
        {
            case BriefingState.Briefing:
            case BriefingState.InProgress:
                ReplayText.Text = Localization.Get(StringName.BriefingReward);
                // Before the mission ends, the default win reward from the quest config is shown;
                // after it ends, the stars the quest actually holds.
                ReplayReward.Text = World.Instance.Quest.Config.DefaultWinStars.ToString();
                break;
            case BriefingState.Victory:
                ReplayText.Text = Localization.Get(StringName.BriefingFirstReward);
                ReplayReward.Text = World.Instance.Quest.Stars.ToString();
                break;
            case BriefingState.Defeat:
                ReplayText.Text = Localization.Get(StringName.DefeatReward);
                ReplayReward.Text = World.Instance.Quest.Stars.ToString();
                break;
        }
        ReplayTask.SetActive(allTasksCompleted);
    }

    private bool IsFinished
    {
        get { return BriefingState == BriefingState.Victory || BriefingState == BriefingState.Defeat; }
    }

    /// <summary>
    /// Binds each quest task to the row at the same index and lets the row redraw for the current
    /// state; Tasks must have at least as many rows as the quest has tasks.
    /// </summary>
    private void UpdateTasks(MissionQuestConfig missionQuest)
    {
        for (int i = 0; i != missionQuest.Tasks.Length; ++i)
        {
            Tasks[i].MissionTask = missionQuest.Tasks[i];
            Tasks[i].Index = i;
            Tasks[i].OnUpdate(BriefingState);
        }
    }

    public void Update()
    {
        if (!gameObject.activeSelf)
            return;

        // Escape acts like pressing the reward button, with id 0.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnOk(0);
        }
    }

    #endregion

    #region private

    /// <summary>
    /// Three handlers subscribe here, and whichever outcome fires removes all three, so reopening
    /// the confirm dialog never stacks handlers.
    /// </summary>
    private void OnReplay()
    {
        World.Instance.ConfirmGUI.YesEvent += OnReplayConfirmed;
        World.Instance.ConfirmGUI.NoEvent += OnReplayCanceled;
        World.Instance.ConfirmGUI.CloseEvent += OnReplayClosed;
        World.Instance.ConfirmGUI.Show(string.Empty, Localization.Get(StringName.ReplayGame), string.Empty, true);
        SoundManager.Play(SoundName.Click);
    }

    private void OnReplayCanceled(bool dontAskNextTime)
    {
        World.Instance.ConfirmGUI.YesEvent -= OnReplayConfirmed;
        World.Instance.ConfirmGUI.NoEvent -= OnReplayCanceled;
        World.Instance.ConfirmGUI.CloseEvent -= OnReplayClosed;
    }

    private void OnReplayConfirmed(bool dontAskNextTime)
    {
        // Records the replay before the handlers are removed and the world restarts.
        Statistics.ReplayPressed();
        World.Instance.ConfirmGUI.YesEvent -= OnReplayConfirmed;
        World.Instance.ConfirmGUI.NoEvent -= OnReplayCanceled;
        World.Instance.ConfirmGUI.CloseEvent -= OnReplayClosed;
        World.Instance.Replay();
    }

    private void OnReplayClosed()
    {
        World.Instance.ConfirmGUI.YesEvent -= OnReplayConfirmed;
        World.Instance.ConfirmGUI.NoEvent -= OnReplayCanceled;
        World.Instance.ConfirmGUI.CloseEvent -= OnReplayClosed;
    }

    private void SetMedals()
    {
        // Resets the time scale to normal every time the panel is shown.
        Time.timeScale = 1f;
        MissionData mdata = Profile.Instance.SelectedHeroData.GetMission(Profile.Instance.CurrentMission);
        int medalsCount = mdata.GetMedalsCount();
        // Medals[i] is filled when more than i medals are earned, shown as Old if i is below the
        // starting completed-task count and New otherwise. For example, with 3 slots and 1 task
        // done at start: 3 medals now give Old, New, New, and 1 medal gives Old, None, None.
        for (int i = 0; i != Medals.Length; ++i)
        {
            if (medalsCount > i)
                Medals[i].Show(CompletedOnStartTaskCount > i ? UIBriefingMedal.BriefingMedalState.Old : UIBriefingMedal.BriefingMedalState.New);
            else
                Medals[i].Show(UIBriefingMedal.BriefingMedalState.None);
        }
    }

    public void Hide()
    {
        // Always clears the pause, whatever state Show set.
        World.Instance.Pause = false;
        gameObject.SetActive(false);
    }

    private void SetLooseGui(bool val)
    {
        LooseMessage.Hide(!val);
        CaptionDefeat.Hide(!val);
        Caption.Hide(val);
        for (int i = 0; i != Tasks.Length; ++i)
            Tasks[i].gameObject.SetActive(!val);
    }

    /// <summary>
    /// When the mission has ended, control passes to World.Finish; otherwise the panel returns to
    /// the hero GUI.
    /// </summary>
    private void OnOk(int id)
    {
        SoundManager.Play(SoundName.Click);

        if (IsFinished)
        {
            World.Instance.Finish();
        }
        else
        {
            World.Instance.HeroGUI.Show();
            // Hide clears the pause, so it must run before the tutorial, which sets the pause
            // again.
            Hide();
            // The tutorial is skipped in PVP and once its PlayerPrefs flag has been set.
            if (!Config.PVP && PlayerPrefs.GetInt("StartMissionTutorial", 0) == 0)
            {
                ShowStartMissionTutorial();
            }
        }
    }

    private void ShowStartMissionTutorial()
    {
        // The flag is written before showing, so OnOk will not start the tutorial again.
        PlayerPrefs.SetInt("StartMissionTutorial", 1);
        World.Instance.Pause = true;
        // The pause stays on until the tutorial's close event runs StopStartMissionTutorial, which
        // also removes this handler.
        World.Instance.TutorialGUI.CloseEvent += StopStartMissionTutorial;
        World.Instance.TutorialGUI.Show(Localization.Get(StringName.StartMissionTutorial),
            World.Instance.HeroGUI.ShopBtn.gameObject, 
            2);
    }

    public void StopStartMissionTutorial()
    {
        World.Instance.TutorialGUI.CloseEvent -= StopStartMissionTutorial;
        World.Instance.Pause = false;
    }

    private void OnCapitulate()
    {
        // Uses the same subscribe-then-remove-all pattern as OnReplay.
        World.Instance.ConfirmGUI.YesEvent += OnCapitulateConfirmed;
        World.Instance.ConfirmGUI.NoEvent += OnCapitulateCanceled;
        World.Instance.ConfirmGUI.CloseEvent += OnCapitulateClosed;
        World.Instance.ConfirmGUI.Show(string.Empty, Localization.Get(StringName.ExitToLobby), string.Empty, true);
        SoundManager.Play(SoundName.Click);
    }

    private void OnCapitulateCanceled(bool dontAskNextTime)
    {
        World.Instance.ConfirmGUI.YesEvent -= OnCapitulateConfirmed;
        World.Instance.ConfirmGUI.NoEvent -= OnCapitulateCanceled;
        World.Instance.ConfirmGUI.CloseEvent -= OnCapitulateClosed;
    }

    private void OnCapitulateConfirmed(bool dontAskNextTime)
    {
        World.Instance.ConfirmGUI.YesEvent -= OnCapitulateConfirmed;
        World.Instance.ConfirmGUI.NoEvent -= OnCapitulateCanceled;
        World.Instance.ConfirmGUI.CloseEvent -= OnCapitulateClosed;
        // Logged with the elapsed game time before capitulating.
        Statistics.EndMission("exit", World.Instance.GameTime);
        World.Instance.Capitulate();
    }

    private void OnCapitulateClosed()
    {
        World.Instance.ConfirmGUI.YesEvent -= OnCapitulateConfirmed;
        World.Instance.ConfirmGUI.NoEvent -= OnCapitulateCanceled;
        World.Instance.ConfirmGUI.CloseEvent -= OnCapitulateClosed;
    }

    private void OnExit()
    {
        SoundManager.Play(SoundName.Click);
        // Capitulates at once, without the confirm dialog or the statistics entry that
        // OnCapitulateConfirmed makes.
        World.Instance.Capitulate();
    }

    #endregion
}
