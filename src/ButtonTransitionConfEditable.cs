using UnityEngine;

public class ButtonTransitionConfEditable : MonoBehaviour
{
    private const string _Extension = ".xml";

    public void Save()
    {
        UIButton button = this.GetComponent<UIButton>();

        TransitionCopyClass copy = new TransitionCopyClass();
        copy.transitions = button.GetTransitions(UIButton.State.Hover);

        // Saves TransitionCopyClass.xml, the file that Load reads once it is in streaming assets.
        if (Application.isEditor)
        {
            XML.RootDirectory = Application.dataPath + "/Resources/XML/";
            XML.Save(GetFileName<TransitionCopyClass>(string.Empty), copy);
        }
    }

    public void Load()
    {
        XML.RootDirectory = Application.streamingAssetsPath + "/";

        TransitionCopyClass copy = XML.Load<TransitionCopyClass>(GetFileName<TransitionCopyClass>(string.Empty), false);
        if (copy != null)
        {
            copy.transitions.CopyTo(this.GetComponent<UIButton>().GetTransitions(UIButton.State.Hover));
        }
    }

    /// <summary>
    /// Gets the name of the file by config type.
    /// </summary>
    /// <returns>The file name.</returns>
    /// <param name="suffix">Suffix.</param>
    /// <typeparam name="T">Config type</typeparam>
    private static string GetFileName<T>(string suffix)
    {
        return typeof(T).Name + suffix + _Extension;
    }
}
