/*
 * Pools visual Effect objects by effect type and spawns command feedback effects. Init loads the
 * manager prefab if none exists. Awake registers the singleton and prewarms each type's list with
 * DefaultCount instances, all parked in the cache. Get hands out an idle pooled instance, or grows
 * the list through AddEffect, and then extracts it from the cache for use. OnDisable clears the
 * singleton so that a later Init can create a fresh manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class CacheManager : MonoBehaviour
{
	private static CacheManager _Instance;
	
	public EffectDesc[] EffectDescs;
	
	public GameObject UIMapUnitPanelPrefab;
	
	public GameObject[] CommandEffectPrefabs;
	
	private List<List<Effect>> _EffectCache;
	
	/// <summary>
	/// When no manager exists this logs an error and still returns null, so callers should run Init
	/// first.
	/// </summary>
	public static CacheManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				Debug.LogError("CacheManager does not exists");
			}
			return _Instance;
		}
	}
	
	public static void Init()
	{
		if (_Instance == null)
		{
			GameObject prefab = (GameObject)Resources.Load("World/Prefabs/CacheManager", typeof(GameObject));
			Instantiate(prefab);
		}
	}

	private void Awake()
	{
		if (_Instance != null)
		{
			Debug.LogError("CacheManager::Instance already exists!");
			return;
		}
		
		_Instance = this;

		_EffectCache = new List<List<Effect>>();

		Vector3 pos = Vector3.zero;
		// AddEffect and Get both index lists by the EffectName value, so EffectDescs must be
		// ordered so that entry i has Name i.
		for (int i = 0;i  < 38; ++i)
		{
			List<Effect> list = new List<Effect>();
			_EffectCache.Add(list);
			for (int j = 0; j < EffectDescs[i].DefaultCount; ++j)
			{
				if (EffectDescs[i].Prefab == null)
				{
					Debug.LogError("Effect not assigend: " + EffectDescs[i].Name);
				}
				
				// Prewarmed effects sit at the prefab's own height, with x and z left at zero
				// until Get moves them.
				pos.y = EffectDescs[i].Prefab.transform.localPosition.y;
				AddEffect(EffectDescs[i], pos, Quaternion.identity);
			}
		}
	}
	
	private Effect AddEffect(EffectDesc desc, Vector3 pos, Quaternion quat)
	{
		List<Effect> list = _EffectCache[(int)desc.Name];
		
		GameObject effectGO = (GameObject)Instantiate(desc.Prefab, pos, quat);
		
		Effect effect = effectGO.AddComponent<Effect>();
		effect.name = desc.Name.ToString();
		effect.Init(desc);
		effect.PutToCache();
		
		list.Add(effect);
		
		return effect;
	}
	
	private void OnDisable()
	{
		_EffectCache = null;
		_Instance = null;
	}
	
	/// <summary>
	/// This overload defaults disposeOnEnd to false and sets ParentTM after extraction. The reuse
	/// search in Get skips any instance whose ParentTM is still set.
	/// </summary>
	public Effect Get(EffectName name, Transform parent, bool disposeOnEnd = false)
	{
		Effect effect = Get(name, parent.position, parent.rotation, disposeOnEnd);
		effect.ParentTM = parent;
		return effect;
	}
	
	public Effect Get(EffectName name, Vector3 pos, Quaternion rot, bool disposeOnEnd = true)
	{
		EffectDesc desc = EffectDescs[(int)name];
		
		pos.y = desc.Prefab.transform.localPosition.y;
		rot *= desc.Prefab.transform.localRotation;
		
		List<Effect> list = _EffectCache[(int)name];
		
		Effect effect = null;
		for (int i = 0; i < list.Count; ++i)
		{
			// Only inactive instances with no parent transform are reused. If none is free, the
			// pool grows by one.
			if (!list[i].gameObject.activeSelf && list[i].ParentTM == null)
			{
				effect = list[i];
				effect.transform.localPosition = pos;
				effect.transform.localRotation = rot;
				
				break;
			}
		}
		
		if (effect == null)
		{
			effect = AddEffect(EffectDescs[(int)name], pos, rot);
		}
		
		effect.DisposeOnEnd = disposeOnEnd;
		
		effect.ExtractFromCache();
		return effect;
	}
	
	public void Play(Vector3 position, CommandType commandType)
	{
		FadeEffect cfx = CommonUtils.CreateGameObject<FadeEffect>(CommandEffectPrefabs[(int)commandType]);
		// The height comes from the UI cursor map layer, so the command marker draws at that
		// depth.
		position.y = MapLayer.GetDepth(MapLayerName.UIMapCursor);
		cfx.transform.localPosition = position;
		cfx.DisposeOnEnd = true;
		cfx.Play();
	}
}
