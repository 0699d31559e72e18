/*
 * Static front end for caption effects, with a pool per caption type and queues per entity. Add
 * routes captions for a visible entity into a CaptionEffectQueue keyed by its network view ID, so
 * several captions on one entity play one after another. Play bypasses the queues and shows a
 * caption at once. Update advances each queue and drops those that have finished. Get reuses an
 * inactive pooled caption or creates a new one through AddToCache.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CaptionEffectDesc
{
	public CaptionEffectName Name;
	public GameObject Prefab;
	public int DefaultCount;
}

public class CaptionEffectManager : MonoBehaviour
{
	public CaptionEffectDesc[] Descs;
	private static CaptionEffectManager _Instance;

	private List<List<CaptionEffect>> _Cache;
	private List<CaptionEffectQueue> _Queue;
	
	public static void Add(Entity entity, CaptionEffectName name, string caption)
	{
		// Captions for entities that are not visible locally are dropped before they reach any
		// queue.
		if (!entity.IsLocalVisible)
		{
			return;
		}
		
		int id = entity.NetView.viewID;
		Transform parent = entity.TM;
        _Instance._Add(id, name, caption, parent);
	}
	
	public static void Play(CaptionEffectName name, string caption, Transform parentTM)
	{
		_Instance._Play(name, caption, parentTM);
	}
	
	public static void Play(CaptionEffectName name, string caption, Vector3 position)
	{
		_Instance._Play(name, caption, position);
	}
	
	public static void Init()
	{
		if (_Instance == null)
		{
			GameObject prefab = (GameObject)Resources.Load("World/Prefabs/CaptionEffectManager", typeof(GameObject));
			Instantiate(prefab);
		}
		else
		{
			Debug.LogError("CaptionEffectManager already exists!");
		}
	}

	private void Awake()
	{
		if (_Instance != null)
		{
			Debug.LogError("CaptionEffectManager already exists!");
			return;
		}
		
		_Instance = this;

		_Cache = new List<List<CaptionEffect>>();
		
		// Cache lists are indexed by CaptionEffectName, so Descs must be ordered with entry i
		// holding Name i.
		for (int i = 0;i  < 6; ++i)
		{
			List<CaptionEffect> list = new List<CaptionEffect>();
			_Cache.Add(list);
			for (int j = 0; j < Descs[i].DefaultCount; ++j)
			{
				if (Descs[i].Prefab == null)
				{
					Debug.LogError("CaptionEffect not assigned: " + Descs[i].Name);
				}
				
				CaptionEffect effect = AddToCache(i);
				effect.PutToCache();
			}
		}
		
		_Queue = new List<CaptionEffectQueue>();
	}
	
	private void Update()
	{
		// A zero frame time, such as during a pause, freezes every queue's timer.
		if (Time.deltaTime == 0f)
		{
			return;
		}
		
		// Iterating backwards lets finished queues be removed without skipping the entry that
		// follows.
		for (int i = _Queue.Count - 1; i >= 0; --i)
		{
			_Queue[i].Update(Time.deltaTime);
			
			if (_Queue[i].IsEmpty)
			{
				_Queue.RemoveAt(i);
			}
		}
	}
	
	private void _Add(int id, CaptionEffectName name, string caption, Transform parentTM)
	{
		// An ID of -1 cannot key a queue, so the caption is skipped with a warning.
		if (id == -1)
		{
			Debug.LogWarning("No caption effect played!");
			return;
		}
		
		CaptionEffectQueue currentEffect = null;
			
		for (int i = 0; i < _Queue.Count; ++i)
		{
			if (_Queue[i].ID == id)
			{
				currentEffect = _Queue[i];
				break;
			}
		}

		if (currentEffect == null)
		{
			currentEffect = new CaptionEffectQueue(id, parentTM);
			currentEffect.Add(name, caption);
			_Queue.Add(currentEffect);
		}
		else if (currentEffect.ParentTM != parentTM)
		{
			// A second transform under an existing ID is rejected and the caption is lost, because
			// each queue follows a single parent.
			Debug.LogError("Effect for the same ID, but different transform");
		}
		else
		{
			currentEffect.Add(name, caption);
		}
	}
	
	public void _Play(CaptionEffectName name, string caption, Transform parentTM)
	{
		CaptionEffect effect = Get(name);
		effect.Play(caption, parentTM);
	}
	
	public void _Play(CaptionEffectName name, string caption, Vector3 position)
	{
		CaptionEffect effect = Get(name);
		effect.Play(caption, position);
	}

	private CaptionEffect Get(CaptionEffectName name)
	{
		CaptionEffect captionEffect = null;
		
		List<CaptionEffect> list = _Cache[(int)name];
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].InCache)
			{
				captionEffect = list[i];
				captionEffect.ExtractFromCache();
				break;
			}
		}

		if (captionEffect == null)
		{
			// Instances created here are active, so unlike those prewarmed in Awake they are ready
			// to play without extraction.
			captionEffect = AddToCache((int)name);
		}
		
		return captionEffect;
	}

	private CaptionEffect AddToCache(int index)
	{
		CaptionEffect captionEffect = CommonUtils.CreateGameObject<CaptionEffect>(Descs[index].Prefab);
		_Cache[index].Add(captionEffect);
		
		return captionEffect;
	}
}
