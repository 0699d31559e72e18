/*
 * Keeps the attached audio source playing or stopped to match the music setting, applying it once
 * at start and again after each change.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    void Start()
    {
        MusicChangedHandler(Config.MusicOn);

        Config.MusicOnChanged += MusicChangedHandler;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling this component after it is destroyed.
        Config.MusicOnChanged -= MusicChangedHandler;
    }

    void MusicChangedHandler(bool value)
    {
        if (value)
        {
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
        else
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }
        }
    }
}
