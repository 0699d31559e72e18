/*
 * Provides one persistent sound manager. It plays clips through its own AudioSource and positional
 * effects from pools of SoundEffect objects. Init loads the prefab, whose Awake registers the
 * instance. MakeCache then fills one pool per effect index with DefaultCount objects, and it must
 * run before effects can play. Playing an effect reuses an inactive pooled object or creates one
 * more. The static Play calls skip None and do nothing while sounds are off in Config.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Links an effect name to its prefab and to the starting size of its pool.
/// </summary>
[System.Serializable]
public class SoundEffectDesc
{
    public SoundEffectName Name;
    public GameObject Prefab;
    public int DefaultCount;
}

public class SoundManager : MonoBehaviour
{
    private static SoundManager _Instance;
    
    public AudioClip[] Clips;
    public SoundEffectDesc[] Effects;
    
    private AudioSource _Audio;
    private List<List<SoundEffect>> _Cache;
    
	public static SoundManager Instance
	{
		get
		{
			return _Instance;
		}
	}

    public static void Init()
    {
        if (_Instance == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Sounds/Prefabs/SoundManager");
            GameObject go = (GameObject)Instantiate(prefab);
            go.name = "SoundManager";
        }
    }

    void Awake()
    {
		// A second instance logs an error and does not replace the first; this method does not
		// destroy it.
		if (_Instance != null)
		{
			Debug.LogError("SoundManager::Instance already exists!");
			return;
		}

		_Instance = this;
        DontDestroyOnLoad(this);
        _Audio = audio;
        
    }

    public void MakeCache()
    {
        if (_Cache != null)
        {
            Debug.LogError("SoundManager::PrecacheSoundEffects");
            return;
        }

        _Cache = new List<List<SoundEffect>>();

        int count = 14;
        for (int i = 0; i < count; i++)
        {            
            List<SoundEffect> soundEffects = new List<SoundEffect>();
            _Cache.Add(soundEffects);

            SoundEffectDesc desc = Effects[i];

            for (int j = 0; j < desc.DefaultCount; j++)
            {                
                // Create picks the pool by desc.Name, so the descriptor at index i must carry the
                // name whose value is i; otherwise objects land in another pool or the index is
                // out of range.
                Create(desc.Name);
            }
        }
    }

    public void ClearCache()
    {
        _Cache.Clear();
        _Cache = null;
    }

    public static void Play(SoundEffectName name, Vector3 pos)
    {
        if (name == SoundEffectName.None || !Config.SoundsOn)
        {
            return;
        }

        // This needs Init to have run, because _Instance is used without a null check.
        _Instance._Play(name, pos);   
    }

    public static void Play(SoundName name)
    {
        if (name == SoundName.None || !Config.SoundsOn)
        {
            return;
        }
        
        _Instance._Play(name);
    }

    private void _Play(SoundName name)
    {
        // Clips is indexed by the SoundName value.
        _Audio.PlayOneShot(Clips[(int)name]);
    }

    private void _Play(SoundEffectName name, Vector3 pos)
    {
        List<SoundEffect> list = _Cache[(int) name];
        SoundEffect sound = null;
        for (int i = 0; i < list.Count; i++)
        {
            // An inactive object has finished its sound, because SoundEffect deactivates itself
            // when playback stops.
            if (!list[i].gameObject.activeSelf)
            {
                sound = list[i];
                break;
            }
        }

        if (sound == null)
        {
            // When every pooled object is busy, the pool grows by one, with no upper limit.
            sound = Create(name);
        }

        sound.Play(pos);
    }

    private SoundEffect Create(SoundEffectName name)
    {
        SoundEffectDesc desc = Effects[(int)name];
        List<SoundEffect> list = _Cache[(int)name];
        
        GameObject go = (GameObject) Instantiate(desc.Prefab);
        SoundEffect effect = go.GetComponent<SoundEffect>();
        list.Add(effect);

        return effect;
    }
}
