/*
 * Generic MonoBehaviour that holds one config object of type T and routes saving and loading
 * through DataBase, which names the XML file after the type.
 */
using UnityEngine;

/// <summary>
/// config editable.
/// </summary>
public class BaseEditable<T> : MonoBehaviour, IConfigsEditable
{
    /// <summary>
    /// The animation configs.
    /// </summary>
    public T Configs;

    #region IConfigEditable

    public virtual string Save()
    {
        return DataBase.Save(Configs);
    }

    /// <summary>
    /// Replaces Configs with the object DataBase.Load reads from streaming assets, discarding
    /// unsaved inspector edits.
    /// </summary>
    public virtual void Load()
    {
        Configs = DataBase.Load<T>();
    }

    /// <summary>
    /// Only configs implementing IDatabaseConfig are checked, and only through Initialize.
    /// ResolveReferences is not run, and any other type, including null, passes.
    /// </summary>
    public virtual bool Validate(ref string message)
    {
        if (Configs is IDatabaseConfig)
        {
            var database = Configs as IDatabaseConfig;
            if (!database.Initialize(ref message))
                return false;
        }

        return true;
    }

    #endregion
}
