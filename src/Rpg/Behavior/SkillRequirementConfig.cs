/*
 * Lists the items and item types that can activate a skill or raise its level. Initialize
 * validates every entry and rejects a repeated item type or item ID. ResolveReferences checks the
 * entries against DataBase and records whether any entry is an activator and whether any adds
 * levels. HasRequirements and HasAdditionalLevels read those two flags, so they are only
 * meaningful after ResolveReferences. While Enabled is false, both report false and neither pass
 * reads the arrays.
 */
using System;
using System.Collections.Generic;

namespace Rpg.Behavior
{
    [Serializable]
    public class SkillRequirementConfig : IDatabaseConfig
    {
        public bool Enabled;
        public SkillItemTypeRequirementConfig[] ItemTypes;
        public SkillItemRequirementConfig[] Items;

        /// <summary>
        /// Set in ResolveReferences when at least one entry has Activator true.
        /// </summary>
        private bool _HasRequirement;
        /// <summary>
        /// Set in ResolveReferences when at least one entry has a LevelBonus above 0.
        /// </summary>
        private bool _HasAdditionalLevels;

        public bool Initialize(ref string message)
        {
            // A disabled block is accepted without looking at ItemTypes or Items.
            if (!Enabled)
            {
                return true;
            }

            // A type is recorded only after its entry passes its own Initialize, so a failing
            // entry is never also reported as a duplicate.
            List<ItemType> itemTypes = new List<ItemType>();
            for (int i = 0; i < ItemTypes.Length; i++)
            {
                if (itemTypes.Contains(ItemTypes[i].ItemType))
                {
                    message += "SkillRequirementConfig ItemTypes[" + i + "] duplicate " + ItemTypes[i].ItemType + "!\n";
                    return false;
                }
                if (!ItemTypes[i].Initialize(ref message))
                {
                    message += "SkillRequirementConfig ItemTypes[" + i + "] Initialization failed!\n";
                    return false;
                }
                itemTypes.Add(ItemTypes[i].ItemType);
            }

            List<string> itemNames = new List<string>();
            for (int i = 0; i < Items.Length; i++)
            {
                if (itemNames.Contains(Items[i].ItemID))
                {
                    message += "SkillRequirementConfig Items[" + i + "] duplicate " + Items[i].ItemID + "!\n";
                    return false;
                }
                if (!Items[i].Initialize(ref message))
                {
                    message += "SkillRequirementConfig Items[" + i + "] Initialization failed!\n";
                    return false;
                }
                itemNames.Add(Items[i].ItemID);
            }
            return true;
        }

        public bool ResolveReferences(ref string message)
        {
            // The flags are reset first, so a repeated call recomputes them instead of keeping
            // earlier true values.
            _HasRequirement = false;
            _HasAdditionalLevels = false;
            if (!Enabled)
            {
                return true;
            }

            for (int i = 0; i < ItemTypes.Length; i++)
            {
                if (!ItemTypes[i].ResolveReferences(ref message))
                {
                    message += "SkillRequirementConfig ItemTypes[" + i + "] ResolveReferences failed!\n";
                    return false;
                }
                if (ItemTypes[i].Activator)
                {
                    _HasRequirement = true;
                }
                // Example: an entry with Activator false and LevelBonus 2 sets only the
                // additional-levels flag.
                if (ItemTypes[i].LevelBonus > 0)
                {
                    _HasAdditionalLevels = true;
                }
            }

            for (int i = 0; i < Items.Length; i++)
            {
                if (!Items[i].ResolveReferences(ref message))
                {
                    message += "SkillRequirementConfig Items[" + i + "] ResolveReferences failed!\n";
                    return false;
                }
                if (Items[i].Activator)
                {
                    _HasRequirement = true;
                }
                if (Items[i].LevelBonus > 0)
                {
                    _HasAdditionalLevels = true;
                }
            }
            return true;
        }

        public bool HasRequirements()
        {
            return Enabled && _HasRequirement;
        }

        public bool HasAdditionalLevels()
        {
            return Enabled && _HasAdditionalLevels;
        }
    }
}
