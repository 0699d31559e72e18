/*
 * Names a skill type and a level. Initialize checks both values locally, and ResolveReferences
 * checks that the skill exists in DataBase.SkillConfigs.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class DefaultSkillConfig : IDatabaseConfig
{
    /// <summary>
    /// Gets the name of key skill dictionary.
    /// </summary>
    /// <value>The name.</value>
    public string Type;
    /// <summary>
    /// The skill level.
    /// </summary>
    public int Level;

    #region IDatabaseConfig implementation

    public bool Initialize(ref string message)
    {
        if (string.IsNullOrEmpty(Type))
        {
            message += "Wrong skill ID!\n";
            return false;
        }

        // Level 0 is accepted, and only negative levels fail.
        if (Level < 0)
        {
            message += "Wrong skill Level " + Level + "!\n";
            return false;
        }

        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        // Needs DataBase.SkillConfigs to be loaded first, which DataBase.Init does before it
        // resolves references.
        if (DataBase.SkillConfigs[Type] == null)
        {
            message += "Skill " + Type + " not found!\n";
            return false;
        }

        return true;
    }

    #endregion
}
