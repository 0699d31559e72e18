/*
 * Editor holder for BehaviorConfigs that sorts every BehaviorConfig array field before writing the
 * XML.
 */
using Rpg.Behavior;
using System;
using System.Reflection;

public class BehaviorConfigsEditable : BaseEditable<BehaviorConfigs>
{
    public override string Save()
    {
        // Reflection finds each public BehaviorConfig[] field, so new array fields are sorted
        // without changing this method.
        var fieldInfos = typeof(BehaviorConfigs).GetFields();

        for (int i = 0; i < fieldInfos.Length; ++i)
        {
            if (typeof(BehaviorConfig[]).IsAssignableFrom(fieldInfos[i].FieldType))
            {
                var configs = fieldInfos[i].GetValue(Configs) as BehaviorConfig[];
                // Sorts in place, so the saved file and the live Configs share the new order.
                Array.Sort(configs);
            }
        }

        return base.Save();
    }
}
