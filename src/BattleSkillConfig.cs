/*
 * Skill config that adds a battle group and a maximum level to BaseSkillConfig.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleSkillConfig : BaseSkillConfig { public SkillBattleGroup Group; public int MaxLevel; }
