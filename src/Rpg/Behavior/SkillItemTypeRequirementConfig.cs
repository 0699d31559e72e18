/*
 * One item-type entry of a skill's requirement block. Initialize rejects the Count value, a
 * negative LevelBonus, and an entry that neither activates the skill nor adds levels.
 */
using System;

namespace Rpg.Behavior
{
    [Serializable]
    public class SkillItemTypeRequirementConfig : IDatabaseConfig
    {
        public ItemType ItemType;
        public bool Activator;
        public int LevelBonus;

        public bool Initialize(ref string message)
        {
            if (ItemType == global::ItemType.Count)
            {
                message += "SkillItemTypeRequirementConfig ItemType undefined!\n";
                return false;
            }

            if (LevelBonus < 0)
            {
                message += "SkillItemTypeRequirementConfig LevelBonus " + LevelBonus + " < 0 !\n";
                return false;
            }

            if (!Activator && LevelBonus == 0)
            {
                message += "SkillItemTypeRequirementConfig ItemType " + ItemType + " useless!\n";
                return false;
            }
            return true;
        }

        /// <summary>
        /// An item type needs no DataBase lookup, so this pass always succeeds.
        /// </summary>
        public bool ResolveReferences(ref string message)
        {
            return true;
        }
    }
}
