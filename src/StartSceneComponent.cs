/*
 * Loads the scene named by SceneName as soon as this component wakes.
 */
using UnityEngine;

public class StartSceneComponent : MonoBehaviour
{
    public string SceneName;

    void Awake()
    {
        Application.LoadLevel(SceneName);
    }
}
