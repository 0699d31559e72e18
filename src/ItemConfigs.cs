/*
 * Gathers garment, grenade and aid kit configs into one name-keyed dictionary and an ID array, in
 * that category order. Initialize validates each item as it is added and reports success only if
 * the message is still empty. ResolveReferences then links every added item to its hero item
 * entry.
 */
using Rpg.Behavior;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ItemConfigs : IDatabaseConfig
{
	public GarmentItemConfig[] Garment;
	public GrenadeItemConfig[] Grenades;
	public AidKitItemConfig[] AidKits;


	[XmlIgnore]
	[HideInInspector]
	public Dictionary<string, ItemConfig> Dictionary;

	/// <summary>
	/// Holds every name in category order, including names skipped as duplicates or invalid;
	/// IndexOf searches it.
	/// </summary>
	private string[] IDs;
	
	public ItemConfigs()
	{
	}

	public ItemConfig this[string name]
	{
		get
		{
			if (Dictionary.ContainsKey(name) == false)
			{
				Debug.LogError("ItemConfig " + name + " not found!");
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
		Dictionary = new Dictionary<string, ItemConfig>();

		int total =
			Garment.Length +
			Grenades.Length +
			AidKits.Length;

		IDs = new string[total];

		int index = 0;
		for (int i = 0; i < Garment.Length; i++)
		{
			IDs[index++] = Garment[i].Name;
			AddItem(Garment[i].Name, Garment[i], ref message);
		}
		for (int i = 0; i < Grenades.Length; i++)
		{
			IDs[index++] = Grenades[i].Name;
			AddItem(Grenades[i].Name, Grenades[i], ref message);
		}
		for (int i = 0; i < AidKits.Length; i++)
		{
			IDs[index++] = AidKits[i].Name;
			AddItem(AidKits[i].Name, AidKits[i], ref message);
		}
		// Success is judged from the shared message, so any text already in it from an earlier
		// step also fails this call.
		return string.IsNullOrEmpty(message);
	}

	public bool ResolveReferences(ref string message)
	{
		// Only items that reached the dictionary are resolved.
		List<ItemConfig> items = new List<ItemConfig>(Dictionary.Values);

		for (int i = 0; i < items.Count; i++)
		{
			ItemConfig item = items[i];
			if (item.ResolveReferences(ref message) == false)
			{
				message += "ItemConfigs Name " + item.Name + " invalid links!\n";
				return false;
			}
		}

		return true;
	}

	private void AddItem(string type, ItemConfig config, ref string message)
	{
		// The first item with a name wins, and a later one is only reported.
		if (Dictionary.ContainsKey(type))
		{
			message += "ItemConfigs Duplicate name " + type + " (replaced)!\n";
			return;
		}
		// An item that fails its own Initialize stays out of the dictionary but keeps its slot in
		// IDs.
		if (config.Initialize(ref message) == false)
		{
			message += "ItemConfigs " + type + " Name " + config.Name + " invalid!\n";
			return;
		}
		Dictionary.Add(type, config);
	}
	
	/// <summary>
	/// Returns 0 for an unknown ID, the same value as the first item's index.
	/// </summary>
	public int IndexOf(string id)
	{
		for (int i = 0; i < IDs.Length; i++)
		{
			if (IDs[i] == id)
			{
				return i;
			}
		}
		return 0;
	}
}
