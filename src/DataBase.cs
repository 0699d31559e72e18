/*
 * Static registry of all game configs. Init fills every public field whose type implements
 * IDatabaseConfig by loading its XML file from streaming assets. It then runs Initialize on all of
 * them, and only afterwards ResolveReferences, so lookups across configs see initialized data.
 * XML.RootDirectory is shared state: Load and Init point it at streaming assets, while Save points
 * it at the editor's Resources/XML folder.
 */
using System.Collections.Generic;
using System.Reflection;
using Rpg.Behavior;
using UnityEngine;

/// <summary>
/// Data base.
/// </summary>
public static class DataBase
{
    private const string _Extension = ".xml";

    public static AIConfig AIConfig;
    public static CommonConfig CommonConfig;
    public static HeroConfigs HeroConfigs;
    public static HeroAnimationConfigs HeroAnimationConfigs;
    public static HeroCommonConfig HeroCommonConfig;
    public static HeroSkillsConfigs HeroSkillsConfigs;
    public static WeaponConfigs WeaponConfigs;
    public static BonusConfigs BonusConfigs;
    public static MobConfigs MobConfigs;
    public static TurretConfigs TurretConfigs;
    public static ItemConfigs ItemConfigs;
    public static HeroItemConfigs HeroItemConfigs;
    public static ShopBattleConfigs ShopBattleConfigs;
    public static MissionPacksConfig MissionPacks;

    /// <summary>
    /// This is a property rather than a field, so Init's reflection skips it. It picks the PVP or
    /// PVE shop from Config.PVP on every read.
    /// </summary>
    public static ShopBattleConfig ShopBattleConfig
    {
        get
        {
            return Config.PVP ? ShopBattleConfigs.PVP : ShopBattleConfigs.PVE;
        }
    }

    public static BehaviorConfigs BehaviorConfigs;
    public static BehaviorContainerConfigs BehaviorContainerConfigs;
    public static SkillConfigs SkillConfigs;
    public static BuffConfigs BuffConfigs;

    public static InAppConfigs InAppConfigs;

    public static ShopMetagameConfig ShopMetagameConfig;

    /// <summary>
    /// Set only after both passes report no errors, so a failed Init is retried in full on the next
    /// call.
    /// </summary>
    private static bool _Initialized;

    /// <summary>
    /// Init this instance.
    /// </summary>
    public static void Init()
    {
        if (_Initialized)
            return;

        // Link to streaming assets
        XML.RootDirectory = Application.streamingAssetsPath + "/";

        #region Load ALL

        // Load all configs intro field
        IDatabaseConfig config;

        List<IDatabaseConfig> list = new List<IDatabaseConfig>();

        var fields = typeof(DataBase).GetFields();
        // Selects the parameterless Load<T> overload by its empty parameter list.
        var load = typeof(DataBase).GetMethod("Load", new System.Type[] { });
        for (int i = 0; i < fields.Length; i++)
        {
            if (typeof(IDatabaseConfig).IsAssignableFrom(fields[i].FieldType))
            {
                var genericLoad = load.MakeGenericMethod(fields[i].FieldType);
                // Static generic call, equivalent to Load<FieldType>() for this field.
                config = genericLoad.Invoke(null, null) as IDatabaseConfig;
                fields[i].SetValue(null, config);

                list.Add(config);
            }
        }

        #endregion
        #region Initialize

        // Initialize all configs
        string errorMessage = string.Empty;
        for (int i = 0; i < list.Count; i++)
        {
            var message = string.Empty;

            // The returned bool is ignored: a config counts as failed only if it appended text to
            // message.
            list[i].Initialize(ref message);
            if (!string.IsNullOrEmpty(message))
            {
                errorMessage += "-- START of " + list[i] + "\n" + message + @"--END of " + list[i] + "\n\n";
            }
        }

        if (!string.IsNullOrEmpty(errorMessage))
        {
            Debug.LogError(errorMessage + "Database Initialization failed!");
            // Returns before reference resolution, leaving the loaded fields set but the database
            // not marked initialized.
            return;
        }

        // Resolve all references
        errorMessage = string.Empty;
        for (int i = 0; i < list.Count; i++)
        {
            var message = string.Empty;

            // Runs only after every config has initialized, since resolution looks up other
            // configs such as DataBase.SkillConfigs.
            list[i].ResolveReferences(ref message);
            if (!string.IsNullOrEmpty(message))
            {
                errorMessage += "-- START of " + list[i] + "\n" + message + "\n--END of " + list[i] + "\n";
            }
        }

        if (!string.IsNullOrEmpty(errorMessage))
        {
            Debug.LogError(errorMessage + "Database ResolveReferences failed!");
            return;
        }

        #endregion

        _Initialized = true;
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    /// <typeparam name="T">Config type</typeparam>
    public static T Load<T>()
    {
        return Load<T>(string.Empty);
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    /// <typeparam name="T">Config type</typeparam>
    /// <param name="suffix">File suffix</param>
    public static T Load<T>(string suffix)
    {
        // Reset on each call because Save redirects the shared XML root.
        XML.RootDirectory = Application.streamingAssetsPath + "/";

        return XML.Load<T>(GetFileName<T>(suffix), false);
    }

    /// <summary>
    /// Gets the name of the file by config type.
    /// </summary>
    /// <returns>The file name.</returns>
    /// <param name="suffix">Suffix.</param>
    /// <typeparam name="T">Config type</typeparam>
    private static string GetFileName<T>(string suffix)
    {
        // Example: HeroConfigs with suffix "_test" maps to "HeroConfigs_test.xml".
        return typeof(T).Name + suffix + _Extension;
    }

    /// <summary>
    /// Save configuration object into XML file
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>Seialized file path</returns>
    public static string Save(object obj)
    {
        return Save(obj, string.Empty);
    }

    /// <summary>
    /// Save configuration object into XML file
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="suffix">Suffix.</param>
    /// <returns>The save.</returns>
    public static string Save(object obj, string suffix)
    {
        // Writing happens only in the editor. In a player build nothing is written and the empty
        // string is returned.
        if (Application.isEditor)
        {
            XML.RootDirectory = Application.dataPath + "/Resources/XML/";
            
            // Uses the runtime type, so a derived object saves under its own type name, and
            // Load<T> finds that file only when T is that type.
            var fileName = obj.GetType().Name + suffix + _Extension;
            XML.Save(fileName, obj);

            var path = XML.RootDirectory + fileName;
            return path;
        }

        return string.Empty;
    }
}
