/*
 * Collection of hero item configs keyed by name: Initialize builds the lookup, and the indexer
 * reads it, logging an error and returning null for unknown names.
 */
using Rpg.Behavior;
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class HeroItemConfigs : IDatabaseConfig
{
	[XmlIgnore]
	[HideInInspector]
	public Dictionary<string, HeroItemConfig> Dictionary;

	public HeroItemConfig[] Items;

	public HeroItemConfigs()
	{
	}

	public HeroItemConfig this[string name]
	{
		get
		{
			if (Dictionary.ContainsKey(name) == false)
			{
				Debug.LogError("HeroItemConfig " + name + " not found!");
				return null;
			}
			else
			{
				return Dictionary[name];
			}
		}
	}

	public bool Initialize(ref string message)
	{
		// Rebuilt on every call; on a duplicate name the first entry stays, the later one is
		// skipped, and the result becomes false while the loop keeps going.
		Dictionary = new Dictionary<string, HeroItemConfig>();

		bool ret = true;

		for (int i = 0; i < Items.Length; i++)
		{
			if (Dictionary.ContainsKey(Items[i].Name))
			{
				message += "Duplicate name " + Items[i].Name + " (replaced)\n";
				ret = false;
			}
			else
			{
				Dictionary.Add(Items[i].Name, Items[i]);
			}
		}

		return ret;
	}
	
	public bool ResolveReferences(ref string message)
	{
		return true;
	}
}
