/*
 * Describes one behavior container read from XML: an ID and a list of behavior references.
 * Initialize checks the ID, each behavior name and each parameter formula. ResolveReferences then
 * looks each reference up in DataBase.BehaviorConfigs, so it must run after that table is built.
 * CheckLevel and GetLevelInformation read the parameter formulas at a given level. Each check
 * stops at the first error and appends one line to message.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Rpg.Behavior
{
    /// <summary>
    /// A set of behaviors that share a level: a skill, a buff or a child container of a behavior.
    /// </summary>
    [Serializable]
    public class BehaviorContainerConfig : IDatabaseConfig, IComparable<BehaviorContainerConfig>
    {
        public string ID;

        [XmlArrayItem("Behavior")]
        public BehaviorRefConfig[] Behaviors;

        /// <summary>
        /// Orders by ID using ConfigHelper's alphanumeric comparison; a null other throws.
        /// </summary>
        public int CompareTo(BehaviorContainerConfig other)
        {
            return ConfigHelper.AlphanumericComparison(ID, other.ID);
        }

        /// <summary>
        /// Every parameter of every behavior has a value up to the level.
        /// </summary>
        public bool CheckLevel(int level, ref string message)
        {
            // An empty Behaviors array passes, while a null one throws here and in every other
            // loop of this class.
            for (int b = 0; b < Behaviors.Length; b++)
            {
                for (int p = 0; p < Behaviors[b].Parameters.Length; p++)
                {
                    if (!Behaviors[b].Parameters[p].Config.CheckLevel(level))
                    {
                        message += "BehaviorContainer " + ID + " behavior " + Behaviors[b].ID + " parameter " + Behaviors[b].Parameters[p].Type + " has less than " + level + " levels!\n";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the template: each %ParameterType% becomes that parameter's value at the level, a
        /// relative value as its change (1.25 shows as 0.25).
        /// </summary>
        public string GetLevelInformation(int level, string template, HeroType hero)
        {
            // Each %Word% token is replaced on its own. \w+ covers letters, digits and
            // underscores, so a token with a space, such as %a b%, is left alone.
            return Regex.Replace(template, @"%(\w+)%", match =>
            {
                for (int b = 0; b < Behaviors.Length; b++)
                {
                    for (int p = 0; p < Behaviors[b].Parameters.Length; p++)
                    {
                        ParameterLevelValue parameter = Behaviors[b].Parameters[p];
                        // The first parameter whose enum name equals the token wins, searching the
                        // behaviors in order.
                        if (parameter.Type.ToString() != match.Groups[1].Value)
                            continue;
                        float value = parameter.Config.GetValue(level);
                        if (parameter.Config.Modifier == ParameterModifierType.RelativeStackable ||
                            parameter.Config.Modifier == ParameterModifierType.RelativeNonstackable)
                            value -= 1f;
                        // The sign is dropped and at most two decimals are kept. A relative 0.8
                        // becomes -0.2 and shows as 0.2, and an absolute 5 shows as 5.
                        return Math.Abs(value).ToString("0.##");
                    }
                }
                // A token that names no parameter stays in the text as written, percent signs
                // included.
                return match.Value;
            });
        }

        public bool Initialize(ref string message)
        {
            if (string.IsNullOrEmpty(ID))
            {
                message += "BehaviorContainer ID not specified!\n";
                return false;
            }
            for (int b = 0; b < Behaviors.Length; b++)
            {
                if (string.IsNullOrEmpty(Behaviors[b].ID))
                {
                    message += "BehaviorContainer " + ID + " behavior " + b + " name is empty!\n";
                    return false;
                }
                for (int p = 0; p < Behaviors[b].Parameters.Length; p++)
                {
                    if (!Behaviors[b].Parameters[p].Config.Initialize())
                    {
                        message += "BehaviorContainer " + ID + " behavior " + Behaviors[b].ID + " parameter " + Behaviors[b].Parameters[p].Type + " has a wrong formula!\n";
                        return false;
                    }
                }
            }
            return true;
        }

        public bool ResolveReferences(ref string message)
        {
            for (int b = 0; b < Behaviors.Length; b++)
            {
                // TryGetValue writes straight into the reference's BehaviorConfig field, which is
                // left null when the ID is missing.
                if (!DataBase.BehaviorConfigs.Dictionary.TryGetValue(Behaviors[b].ID, out Behaviors[b].BehaviorConfig))
                {
                    message += "BehaviorContainer " + ID + " behavior " + Behaviors[b].ID + " not found!\n";
                    return false;
                }
            }
            return true;
        }
    }
}
