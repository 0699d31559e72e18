/*
 * Tracks an entity's skills and splits the work between server and clients. The server decides
 * what changes and broadcasts RPCs to all peers; the _Client methods apply those changes locally
 * and raise the events. Skills with item requirements wait in _InactiveSkills until an activating
 * item is worn. Base levels from Add and item bonuses are kept apart and summed whenever a level
 * is sent. On the server, each inventory slot change of a hero runs OnInventorySlotUpdated, which
 * removes skills that no worn item still activates, resends changed levels and activates waiting
 * skills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rpg.Behavior
{
    public class Skills
    {
        /// <summary>
        /// Level passed to Add for each skill ID, before item bonuses.
        /// </summary>
        private Dictionary<string, int> _BaseLevels;
        /// <summary>
        /// IDs of skills with requirements that are waiting for an activating item instead of being
        /// held in _Skills.
        /// </summary>
        private List<string> _InactiveSkills;
        /// <summary>
        /// Summed item bonuses per skill ID from the latest inventory scan; the whole dictionary is
        /// replaced on each slot update.
        /// </summary>
        private Dictionary<string, int> _AdditionalLevels;

        private Entity _Owner;
        private List<Skill> _Skills;
        /// <summary>
        /// The subset of _Skills whose Skill has an ActivatableBehavior.
        /// </summary>
        private List<Skill> _ActiveSkills;

        public Action<Skill> SkillAddedEvent;
        public Action<Skill> SkillRemovedEvent;
        public Action ActiveSkillsUpdatedEvent;

        /// <summary>
        /// Set only when the owner is a Hero; the hero-only methods read its skill tree.
        /// </summary>
        private HeroSkillsConfig _HeroSkillsConfig;

        public Skills(Entity owner)
        {
            _BaseLevels = new Dictionary<string, int>();
            _InactiveSkills = new List<string>();
            _AdditionalLevels = new Dictionary<string, int>();

            _Owner = owner;
            _Skills = new List<Skill>();
            _ActiveSkills = new List<Skill>();

            if (_Owner is Hero)
            {
                Hero hero = _Owner as Hero;
                _HeroSkillsConfig = DataBase.HeroSkillsConfigs.Get(hero.HeroType);

                // Only the server subscribes; clients learn of the resulting changes through the
                // RPCs it sends.
                if (World.IsServer)
                {
                    hero.Inventory.OnSlotUpdated += OnInventorySlotUpdated;
                }
            }
        }

        /// <summary>
        /// Works in three passes. First it drops held skills that no worn item still activates.
        /// Next it recomputes item bonuses across all slots and resends the level of any skill
        /// whose bonus changed. Last it activates waiting skills that the item now in the changed
        /// slot satisfies.
        /// </summary>
        private void OnInventorySlotUpdated(SlotType slotType, InventorySlot slot)
        {
            if (!(_Owner is Hero))
            {
                Debug.LogError("Hero required!");
                return;
            }

            Hero hero = _Owner as Hero;

            // Walks from the end so that indices stay valid if the list shrinks during the loop.
            for (int s = _Skills.Count - 1; s >= 0; s--)
            {
                SkillConfig skillCfg = _Skills[s].SkillConfig;
                // A skill without requirements is kept whatever is worn.
                bool keep = !skillCfg.HasRequirements;
                if (!keep)
                {
                    for (int i = 0; i < hero.Inventory.Lenght; i++)
                    {
                        InventorySlot wornSlot = hero.Inventory[(SlotType)i];
                        if (!wornSlot.IsEmpty && CheckRequirements(skillCfg, wornSlot.Item.Config.HeroItemConfig))
                        {
                            keep = true;
                            break;
                        }
                    }
                }
                if (!keep)
                {
                    // The removal is broadcast to all peers rather than applied directly here.
                    _Owner.NetView.RPC("RPC_RemoveSkill", PhotonTargets.All, _Skills[s].ID);
                }
            }

            HeroSkillConfig[] skills = _HeroSkillsConfig.Skills;
            // Example: two worn items that each give LevelBonus 1 to the same skill add up to 2 in
            // newLevels.
            Dictionary<string, int> newLevels = new Dictionary<string, int>();
            for (int i = 0; i < hero.Inventory.Lenght; i++)
            {
                InventorySlot s = hero.Inventory[(SlotType)i];
                if (s.IsEmpty)
                {
                    continue;
                }
                for (int k = 0; k < skills.Length; k++)
                {
                    string skillId = skills[k].SkillID;
                    SkillConfig skillCfg = DataBase.SkillConfigs[skillId];
                    // Each item contributes the bonus of the first requirement entry that matches
                    // it.
                    int newLevel = GetAdditionalSkillLevel(skillCfg, s.Item.Config.HeroItemConfig);
                    if (newLevel > 0)
                    {
                        if (!newLevels.ContainsKey(skillId))
                        {
                            newLevels[skillId] = 0;
                        }
                        newLevels[skillId] += newLevel;
                    }
                }
            }

            // Only skills whose bonus appeared, disappeared or changed get a level RPC. The level
            // sent is the base level plus the new bonus, so a lost bonus falls back to the base:
            // base 3 with old bonus 2 and no new bonus sends 3.
            for (int s = 0; s < _Skills.Count; s++)
            {
                string id = _Skills[s].ID;
                if (!_AdditionalLevels.ContainsKey(id) && !newLevels.ContainsKey(id))
                {
                    continue;
                }
                if (_AdditionalLevels.ContainsKey(id) && newLevels.ContainsKey(id) && _AdditionalLevels[id] == newLevels[id])
                {
                    continue;
                }
                int iLevel = _BaseLevels[id];
                if (newLevels.ContainsKey(id))
                {
                    iLevel += newLevels[id];
                }
                _Owner.NetView.RPC("RPC_UpdateSkillLevel", PhotonTargets.All, id, (byte)iLevel);
            }
            // Bonuses are stored for waiting skills too, so a later activation below includes
            // them.
            _AdditionalLevels = newLevels;

            // Only the slot that changed is tested against waiting skills, and only if it now
            // holds an item.
            if (!slot.IsEmpty)
            {
                HeroItemConfig hiCfg = slot.Item.Config.HeroItemConfig;
                for (int s = 0; s < _InactiveSkills.Count; s++)
                {
                    string skillId = _InactiveSkills[s];
                    SkillConfig skillCfg = DataBase.SkillConfigs[skillId];
                    if (CheckRequirements(skillCfg, hiCfg))
                    {
                        int level = _BaseLevels[skillId];
                        if (_AdditionalLevels.ContainsKey(skillId))
                        {
                            level += _AdditionalLevels[skillId];
                        }
                        _Owner.NetView.RPC("RPC_AddSkill", PhotonTargets.All, skillCfg.ID, (byte)level);
                        _InactiveSkills.Remove(skillId);
                        // Steps back one index because Remove shifted the next ID into this
                        // position.
                        s--;
                    }
                }
            }
        }

        /// <summary>
        /// True when the skill needs no activator, or when the item's type or name matches an entry
        /// with Activator set; entries that only add levels do not count.
        /// </summary>
        private bool CheckRequirements(SkillConfig cfg, HeroItemConfig hiCfg)
        {
            SkillRequirementConfig src = cfg.RequirementConfig;
            if (!src.HasRequirements())
            {
                return true;
            }
            for (int i = 0; i < src.ItemTypes.Length; i++)
            {
                if (src.ItemTypes[i].Activator && src.ItemTypes[i].ItemType == hiCfg.ItemType)
                {
                    return true;
                }
            }
            for (int i = 0; i < src.Items.Length; i++)
            {
                if (src.Items[i].Activator && src.Items[i].ItemID == hiCfg.Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the bonus of the first entry that matches the item, testing item types before
        /// item IDs. An item matched by an activator-only type entry with bonus 0 therefore gets 0
        /// even if an item entry would give 2. Returns 0 when nothing matches or no entry adds
        /// levels.
        /// </summary>
        private int GetAdditionalSkillLevel(SkillConfig cfg, HeroItemConfig hiCfg)
        {
            SkillRequirementConfig src = cfg.RequirementConfig;
            if (!src.HasAdditionalLevels())
            {
                return 0;
            }
            for (int i = 0; i < src.ItemTypes.Length; i++)
            {
                if (src.ItemTypes[i].ItemType == hiCfg.ItemType)
                {
                    return src.ItemTypes[i].LevelBonus;
                }
            }
            for (int i = 0; i < src.Items.Length; i++)
            {
                if (src.Items[i].ItemID == hiCfg.Name)
                {
                    return src.Items[i].LevelBonus;
                }
            }
            return 0;
        }

        public Skill GetSkill(string id)
        {
            for (int i = 0; i < _Skills.Count; i++)
            {
                if (_Skills[i].ID == id)
                {
                    return _Skills[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Both sides record the base level, but only the server broadcasts the add. A skill with
        /// requirements is parked until an item activates it. A level below 1 is logged and still
        /// stored.
        /// </summary>
        public void Add(string id, int level)
        {
            SkillConfig cfg = DataBase.SkillConfigs[id];
            if (level <= 0)
            {
                Debug.LogError("Skill level cannot be less than 1!");
            }
            _BaseLevels[id] = level;
            if (cfg.HasRequirements)
            {
                _InactiveSkills.Add(id);
                return;
            }
            if (World.IsServer)
            {
                // Any item bonus already known for this skill is added to the level sent.
                int clevel = level;
                if (_AdditionalLevels.ContainsKey(id))
                {
                    clevel += _AdditionalLevels[id];
                }
                _Owner.NetView.RPC("RPC_AddSkill", PhotonTargets.All, cfg.ID, (byte)clevel);
            }
        }

        /// <summary>
        /// Applies an add locally. The level is clamped to LimitLevel, so 7 with a limit of 5
        /// becomes 5 with a warning. The Skill is built and initialized, ActiveSkillsUpdatedEvent
        /// is raised if the skill has an activatable behavior, and SkillAddedEvent is raised last.
        /// </summary>
        public void Add_Client(string id, int level)
        {
            SkillConfig skillCfg = DataBase.SkillConfigs[id];
            if (level > skillCfg.LimitLevel)
            {
                Debug.LogWarning("Skills | Add " + id + " level " + level + "/" + skillCfg.LimitLevel);
                level = skillCfg.LimitLevel;
            }
            Skill skill = new Skill(_Owner, skillCfg, BehaviorContainerType.Skill, level);
            skill.Init(_Owner, true);

            _Skills.Add(skill);
            if (skill.ActivatableBehavior != null)
            {
                _ActiveSkills.Add(skill);
                if (ActiveSkillsUpdatedEvent != null)
                {
                    ActiveSkillsUpdatedEvent(); // list skills active added
                }
            }

            if (SkillAddedEvent != null)
            {
                SkillAddedEvent(skill);
            }
        }

        /// <summary>
        /// The skill is destroyed before it is unlinked and the events are raised, so handlers
        /// receive an already destroyed skill. A skill with requirements goes back to the waiting
        /// list so that a later item can activate it again.
        /// </summary>
        public void Remove_Client(string id)
        {
            Skill skill = GetSkill(id);
            if (skill == null || skill.ID == null)
            {
                Debug.LogError(_Owner + " skill " + id + " not found!");
                return;
            }
            SkillConfig skillCfg = skill.SkillConfig;

            skill.Destroy();
            _Skills.Remove(skill);

            if (_ActiveSkills.Contains(skill))
            {
                _ActiveSkills.Remove(skill);
                if (ActiveSkillsUpdatedEvent != null)
                {
                    ActiveSkillsUpdatedEvent(); // list skills active removed
                }
            }

            if (SkillRemovedEvent != null)
            {
                SkillRemovedEvent(skill);
            }

            if (skillCfg.HasRequirements)
            {
                _InactiveSkills.Add(skillCfg.ID);
            }
        }

        public List<Skill> AllSkills { get { return _Skills; } }
        public List<Skill> ActiveSkills { get { return _ActiveSkills; } }

        /// <summary>
        /// Lists the IDs of skills in the hero's tree that the given hero item config would
        /// activate. Skills without requirements are skipped, even though CheckRequirements would
        /// accept them.
        /// </summary>
        public List<string> IsCatalystItemForSkills(string type)
        {
            List<string> res = new List<string>();
            if (!(_Owner is Hero))
            {
                Debug.LogError("Required Hero!");
                return res;
            }
            HeroItemConfig hiCfg = DataBase.HeroItemConfigs[type];
            HeroSkillConfig[] skills = _HeroSkillsConfig.Skills;
            for (int i = 0; i < skills.Length; i++)
            {
                SkillConfig skillCfg = DataBase.SkillConfigs[skills[i].SkillID];
                if (!skillCfg.HasRequirements)
                {
                    continue;
                }
                if (CheckRequirements(skillCfg, hiCfg))
                {
                    res.Add(skillCfg.ID);
                }
            }
            return res;
        }

        /// <summary>
        /// Lists each skill in the hero's tree that the given hero item config would raise, with
        /// its bonus; zero bonuses are left out.
        /// </summary>
        public List<KeyValuePair<string, int>> AddLevelsForSkills(string type)
        {
            List<KeyValuePair<string, int>> res = new List<KeyValuePair<string, int>>();
            if (!(_Owner is Hero))
            {
                Debug.LogError("Required Hero!");
                return res;
            }
            HeroItemConfig hiCfg = DataBase.HeroItemConfigs[type];
            HeroSkillConfig[] skills = _HeroSkillsConfig.Skills;
            for (int i = 0; i < skills.Length; i++)
            {
                SkillConfig skillCfg = DataBase.SkillConfigs[skills[i].SkillID];
                if (!skillCfg.RequirementConfig.HasAdditionalLevels())
                {
                    continue;
                }
                int level = GetAdditionalSkillLevel(skillCfg, hiCfg);
                if (level > 0)
                {
                    res.Add(new KeyValuePair<string, int>(skillCfg.ID, level));
                }
            }
            return res;
        }

        /// <summary>
        /// Resends the level of each skill flagged InheritInitiatorLevel whose level differs from
        /// the initiator's; skills already at that level get no RPC.
        /// </summary>
        public void UpdateInheritLevelSkills(int initiatorLevel)
        {
            if (!World.IsServer)
            {
                return;
            }
            for (int i = 0; i < _Skills.Count; i++)
            {
                Skill skill = _Skills[i];
                if (skill.InheritInitiatorLevel && skill.Level != initiatorLevel)
                {
                    _Owner.NetView.RPC("RPC_UpdateSkillLevel", PhotonTargets.All, skill.ID, (byte)initiatorLevel);
                }
            }
        }

        public List<string> InactiveSkills { get { return _InactiveSkills; } }

        /// <summary>
        /// Afterwards _Skills is null, so members that read it must not be called again.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < _Skills.Count; i++)
            {
                _Skills[i].Destroy();
            }
            _Skills = null;
        }

        /// <summary>
        /// Checks the hero's configured skill tree, not the skills currently held; for a non-hero
        /// owner it returns false.
        /// </summary>
        public bool HasInTree(string skillID)
        {
            if (!(_Owner is Hero))
            {
                return false;
            }
            HeroSkillConfig[] skills = _HeroSkillsConfig.Skills;
            for (int i = 0; i < skills.Length; i++)
            {
                if (skills[i].SkillID == skillID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
