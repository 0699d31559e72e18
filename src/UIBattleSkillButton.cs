/*
 * Shows one battle skill: its level against the maximum, the cost of the next level, and a picture
 * tinted for the enabled or disabled state.
 */
using UnityEngine;
using Rpg.Behavior;

public class UIBattleSkillButton : MonoBehaviour
{
	#region Public Exposed To Editor
	public UIButton Button;

    public SpriteText LevelText;
    public PackedSprite Picture;
    public SpriteText PriceText;

    public Rpg.Behavior.Skill SkillData;
    public BattleSkillConfig BattleSkillConfig;
    public Rpg.Behavior.SkillConfig _Config;
    #endregion Public Exposed To Editor

    #region Static Vars
    private static Color[] Colors = new Color[] { new Color(1, 0, 0, 0.2f), Color.white };
    #endregion Static Vars

    #region Public Funcs
    public SkillConfig Config
    {
        get { return _Config; }
    }
    
    public void Setup(BattleSkillConfig config)
    {
        BattleSkillConfig = config;
        _Config = DataBase.SkillConfigs[config.SkillID];
        if (SkillData != null && SkillData.ID != config.SkillID)
        {
            SkillData = null;
        }
        // Setup always redraws as level 0; a learned skill has to be passed to UpdateData
        // afterwards.
        UpdateData(null);
    }

    public void UpdateData(Rpg.Behavior.Skill data)
    {
        SkillData = data;
        // A missing skill counts as level 0. Example: level 2 of max 5 shows "2/5" and the cost of
        // level 3; at level 5 the price is blank.
        int level = data == null ? 0 : data.Level;
        LevelText.Text = level + "/" + BattleSkillConfig.MaxLevel;
        if (level < BattleSkillConfig.MaxLevel)
        {
            PriceText.Text = "$" + BattleSkillConfig.UpgradeCost.GetValue(level + 1);
        }
        else
        {
            PriceText.Text = string.Empty;
        }
    }

    public void SetEnabled(bool enabled)
    {
        Picture.PlayAnim(SkillType().ToString());
        // Index 1 (white) is used when enabled, index 0 (faint red) when disabled.
        Picture.SetColor(Colors[enabled ? 1 : 0]);
    }
    #endregion Public Funcs
    #region Other Funcs

    public string SkillType()
    {
        return BattleSkillConfig.SkillID;
    }

    #endregion Other Funcs
}
