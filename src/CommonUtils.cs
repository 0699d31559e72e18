using System.Collections.Generic;

/// <summary>
/// Small helpers shared by the game's code.
/// </summary>
public static class CommonUtils
{
    /// <summary>
    /// Puts the list in a random order, in place.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// A new instance of the prefab, and its component of type T.
    /// </summary>
    public static T CreateGameObject<T>(UnityEngine.GameObject prefab) where T : UnityEngine.Component
    {
        var go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// A new instance of the prefab at that path of the resources, and its component of type T.
    /// </summary>
    public static T LoadGameObject<T>(string path) where T : UnityEngine.Component
    {
        return CreateGameObject<T>((UnityEngine.GameObject)UnityEngine.Resources.Load(path));
    }

    /// <summary>
    /// Seconds as minutes and seconds, e.g. 75 as "1:15".
    /// </summary>
    public static string ConvertTimeToString(float seconds)
    {
        int total = UnityEngine.Mathf.Max(0, (int)seconds);
        return (total / 60) + ":" + (total % 60).ToString("00");
    }
}
