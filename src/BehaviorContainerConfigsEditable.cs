/*
 * Sorts the behavior containers in place before saving BehaviorContainerConfigs to XML.
 */
using Rpg.Behavior;
using System;

public class BehaviorContainerConfigsEditable: BaseEditable<BehaviorContainerConfigs>
{
    public override string Save()
    {
        Array.Sort(Configs.BehaviorContainers);
        return base.Save();
    }
}
