using UnityEngine;

public class ButtonTransitionConfEditable : MonoBehaviour
{
    private const string _Extension = ".xml";

    public void Save()
    {
        UIButton button = this.GetComponent<UIButton>();

        TransitionCopyClass copy = new TransitionCopyClass();
        copy.transitions = button.GetTransitions(UIButton.State.Hover);

        // Saves under the button's type name but loads TransitionCopyClass.xml from streaming
        // assets, so the two files are different.
        if (Application.isEditor)
        {
            XML.RootDirectory = Application.dataPath + "/Resources/XML/";
            XML.Save(button.GetType().Name + _Extension, copy);
        }
    }

    public void Load()
    {
        XML.RootDirectory = Application.streamingAssetsPath + "/";

        // The loaded result is thrown away.
        XML.Load<TransitionCopyClass>(GetFileName<TransitionCopyClass>(string.Empty), false);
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
