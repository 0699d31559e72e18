/*
 * One item-specific entry of a skill's requirement block. Initialize rejects an empty ItemID, a
 * negative LevelBonus, and an entry that neither activates the skill nor adds levels.
 * ResolveReferences then checks that ItemID names an existing item config.
 */
using System;

namespace Rpg.Behavior
{
    [Serializable]
    public class SkillItemRequirementConfig : IDatabaseConfig
    {
        public string ItemID;
        public bool Activator;
        public int LevelBonus;

        public bool Initialize(ref string message)
        {
            if (string.IsNullOrEmpty(ItemID))
            {
                message += "SkillItemRequirementConfig ItemID is empty!\n";
                return false;
            }

            if (LevelBonus < 0)
            {
                message += "SkillItemRequirementConfig LevelBonus " + LevelBonus + " < 0 !\n";
                return false;
            }

            // With Activator false and a bonus of 0, the entry would have no effect on the skill.
            if (!Activator && LevelBonus == 0)
            {
                message += "SkillItemRequirementConfig Item " + ItemID + " useless!\n";
                return false;
            }
            return true;
        }

        public bool ResolveReferences(ref string message)
        {
            if (DataBase.ItemConfigs[ItemID] == null)
            {
                message += "SkillRequirementConfig Item " + ItemID + " does not exist!\n";
                return false;
            }
            return true;
        }
    }
}
