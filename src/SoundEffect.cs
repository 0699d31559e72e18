/*
 * Plays one pooled positional sound and deactivates its own game object when the sound ends, so an
 * inactive object is free for reuse. Awake adds and sets up an AudioSource and starts the object
 * inactive. Play activates the object, moves it to the given position and plays a random clip from
 * Clips.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
    public AudioClip[] Clips;
    public float Volume = 1f;

    public float MinDistance = 2f;
    public float MaxDistance = 5f;

    private Transform _TM;
    private AudioSource _Audio;

    void Awake()
    {
        _TM = transform;
        
        _Audio = gameObject.AddComponent<AudioSource>();

        _Audio.playOnAwake = false;
        _Audio.rolloffMode = AudioRolloffMode.Logarithmic;
        _Audio.minDistance = MinDistance;
        _Audio.maxDistance = MaxDistance;

        // Starting inactive marks the new object as free for the pool.
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!_Audio.isPlaying)
        {
            gameObject.SetActive(false);
        }
    }

    public void Play(Vector3 position)
    {
        // An active object is still playing, so a second Play is refused.
        if (gameObject.activeSelf)
        {
            Debug.Log("Sound already playing " + name);
            return;
        }

        gameObject.SetActive(true);
        _TM.localPosition = position;

        // With Random.Range on ints the upper bound is excluded, so every clip index is valid.
        int index = Random.Range(0, Clips.Length);
        AudioClip clip = Clips[index];
        _Audio.volume = Volume;
        _Audio.clip = clip;

        _Audio.Play();
    }
}
