/*
 * Sorts Configs.Skills in place before saving SkillConfigs to XML.
 */
using Rpg.Behavior;
using System;

public class SkillConfigsEditable : BaseEditable<SkillConfigs>
{
    public override string Save()
    {
        Array.Sort(Configs.Skills);
        return base.Save();
    }
}
