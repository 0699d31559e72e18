/*
 * Shows one active skill as a button: a picture animation named by the skill's config ID, a
 * countdown timer, a circle and a cooldown mask. Setting ActiveSkill subscribes to the skill's
 * activatable behaviour, whose state changes switch the visible parts. Update refreshes the timer
 * text and cooldown fill each frame for temporary and next-shot behaviours. A click sends the
 * activation request to the master client as an RPC, and with no skill the button hides itself.
 */
using UnityEngine;
using Rpg.Behavior;
public class UIActiveSkillButton : MonoBehaviour
{
    public UIButton Button;
    private PackedSprite _Picture;
    public PackedSprite Circle;
    public SpriteText Timer;
    public SimpleSprite Cooldown;
    public GameObject SkillPicturePrefab;
    public GameObject NextShootEffect;

    private ActivatableBehavior _Behavior;
    private Rpg.Behavior.Skill _ActiveSkill;

    public PackedSprite Picture
    {
        get { return _Picture; }
    }

    private void Awake()
    {
        // The picture is spawned from a prefab under the button, offset slightly in front in z.
        GameObject go = Instantiate(SkillPicturePrefab) as GameObject;
        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(-1f, 0f, -0.1f);
        _Picture = go.GetComponent<PackedSprite>();

        NextShootEffect.SetActive(false);
        Button.OnClick += OnClick;
    }

    private void OnClick(int id)
    {
        SoundManager.Play(SoundName.Click);
        // The button id is narrowed to a byte for the RPC, so only ids 0–255 pass unchanged.
        _Behavior.Owner.NetView.RPC("RPC_Server_ActivateSkill", PhotonTargets.MasterClient, (byte)id);
    }

    private void Start()
    {
        UpdateGui();
    }

    public Rpg.Behavior.Skill ActiveSkill
    {
        get { return _ActiveSkill; }
        set
        {
            // Reassigning the same skill does nothing, which avoids subscribing twice.
            if (_ActiveSkill == value)
                return;

            // A skill without an activatable behaviour is rejected with an error, and the previous
            // skill stays bound.
            if (value != null && value.ActivatableBehavior == null)
            {
                Debug.LogError("UIActiveSkillButton | ActiveSkill " + value.ID + " ActivatableBehavior is null!");
                return;
            }

            if (_ActiveSkill != null)
            {
                // Unsubscribes from the old behaviour before switching, so its state changes no
                // longer reach this button.
                _Behavior.StateChangedEvent -= StateChangedHandler;
            }
            _ActiveSkill = value;
            if (_ActiveSkill != null)
            {
                _Behavior = _ActiveSkill.ActivatableBehavior;
                _Behavior.StateChangedEvent += StateChangedHandler;
            }
            UpdateGui();
        }
    }

    private void UpdateGui()
    {
        if (_ActiveSkill == null)
        {
            Timer.Hide(true);
            Circle.Hide(true);
            Cooldown.Hide(true);
            gameObject.SetActive(false);
            return;
        }

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        UpdatePicture();
        // Applies the behaviour's current state at once instead of waiting for its next change
        // event.
        StateChangedHandler(_Behavior);
    }

    private void OnEnable()
    {
        // Reapplies the picture whenever the button is reactivated.
        UpdatePicture();
    }

    private void UpdatePicture()
    {
        if (_ActiveSkill == null)
            return;

        // The animation is looked up by the skill config ID; if it is missing, the picture is
        // hidden and a warning is logged.
        bool find = Picture.GetAnim(_ActiveSkill.SkillConfig.ID) != null;
        Picture.Hide(!find);
        if (find)
        {
            Picture.PlayAnim(_ActiveSkill.SkillConfig.ID);
            Picture.SetCurFrame(0);
        }
        else
        {
            Debug.LogWarning("Picture " + _ActiveSkill.SkillConfig.ID + " not found!");
        }
    }

    private void StateChangedHandler(IStateBehavior behavior)
    {
        switch (behavior.State)
        {
            case BehaviorState.Standby:
                Timer.Hide(true);
                Circle.Hide(true);
                // Frame 0 is the normal picture and frame 1 the cooldown picture.
                Picture.SetCurFrame(0);
                Picture.transform.localScale = Vector3.one;
                Cooldown.Hide(true);
                NextShootEffect.SetActive(false);
                break;
            case BehaviorState.Work:
                // Only temporary behaviours show the timer while working; next-shot behaviours
                // show their effect instead.
                if (behavior is TemporaryBehavior)
                {
                    Timer.Hide(false);
                    Circle.Hide(false);
                    Picture.SetCurFrame(0);
                    Cooldown.Hide(true);
                }
                else if (behavior is NextShootBehavior)
                {
                    Picture.SetCurFrame(0);
                    Cooldown.Hide(true);
                    NextShootEffect.SetActive(true);
                }
                break;
            case BehaviorState.Cooldown:
                Timer.Hide(false);
                Circle.Hide(false);
                Picture.SetCurFrame(1);
                Cooldown.Hide(false);
                NextShootEffect.SetActive(false);
                break;
        }
    }

    private void Update()
    {
        if (_ActiveSkill == null)
            return;

        // Only these two behaviour types get per-frame updates.
        if (_Behavior is TemporaryBehavior)
            UpdateTemporary(_Behavior as TemporaryBehavior);
        else if (_Behavior is NextShootBehavior)
            UpdateNextShoot(_Behavior as NextShootBehavior);
    }

    private void UpdateNextShoot(NextShootBehavior behavior)
    {
        switch (behavior.State)
        {
            case BehaviorState.Cooldown:
                SetTimerText(behavior.CooldownTimer);
                // The cutoff rises from 0 to 1 as the cooldown runs out: CooldownTime 10 and
                // CooldownTimer 4 give 1 − 0.4 = 0.6. A zero CooldownTime gives 0 instead of
                // dividing by zero.
                float cutoff = behavior.CooldownTime > 0 ? 1f - behavior.CooldownTimer / behavior.CooldownTime : 0f;
                Cooldown.renderer.material.SetFloat("_Cutoff", cutoff);
                Picture.transform.localScale = Vector3.one;
                break;
        }
    }

    private void UpdateTemporary(TemporaryBehavior behavior)
    {
        switch (behavior.State)
        {
            case BehaviorState.Work:
                // While working, the timer shows the remaining work time.
                SetTimerText(behavior.WorkingTimer);
                break;
            case BehaviorState.Cooldown:
                SetTimerText(behavior.CooldownTimer);
                float cutoff = behavior.CooldownTime > 0 ? 1f - behavior.CooldownTimer / behavior.CooldownTime : 0f;
                Cooldown.renderer.material.SetFloat("_Cutoff", cutoff);
                break;
        }
    }
    private void SetTimerText(float time)
    {
        // Rounds up so the last partial second still reads 1: 2.1 shows "3" and 0.4 shows "1".
        Timer.Text = Mathf.Ceil(time).ToString("f0");
    }
}
