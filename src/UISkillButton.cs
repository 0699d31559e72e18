using UnityEngine;
using Rpg.Behavior;

/// <summary>
/// A skill of the hero's tree in the main menu: its picture, level out of the maximum, and whether it can be
/// learned yet.
/// </summary>
public class UISkillButton : MonoBehaviour
{
    #region Public Exposed To Editor
    public UIButton Button;

    public SpriteText LevelText;
    public PackedSprite Picture;
    public PackedSprite Highlight;
    #endregion Public Exposed To Editor

    #region Static Vars
    private static Color[] Colors = new Color[] { new Color(1, 0, 0, 0.2f), Color.white };
    #endregion Static Vars

    private HeroSkillConfig _HeroSkillConfig;
    private SkillConfig _SkillConfig;
    private SkillData _SkillData;

    #region Public Funcs
    public string SkillID
    {
        get { return _HeroSkillConfig.SkillID; }
    }

    public HeroSkillConfig HeroSkillConfig
    {
        get { return _HeroSkillConfig; }
    }

    public SkillConfig SkillConfig
    {
        get { return _SkillConfig; }
    }

    public SkillData SkillData
    {
        get { return _SkillData; }
    }

    public bool Selected
    {
        set { Highlight.Hide(!value); }
    }

    public void Setup(HeroSkillConfig config)
    {
        _HeroSkillConfig = config;
        _SkillConfig = DataBase.SkillConfigs[config.SkillID];
        Picture.PlayAnim(config.SkillID);
    }

    public void UpdateData(SkillData data)
    {
        _SkillData = data;
        int level = data == null ? 0 : data.Level;
        LevelText.Text = level + "/" + _HeroSkillConfig.MaxLevel;
    }

    public void SetEnabled(bool enabled)
    {
        // Index 0 is a faint red tint for a skill that cannot be learned yet, index 1 is white.
        Picture.SetColor(Colors[enabled ? 1 : 0]);
    }
    #endregion Public Funcs
}
