/*
 * Holds all weapon configs and finds them by ID. Validation runs in two passes: Initialize rejects
 * duplicate or empty IDs entry by entry, and ResolveReferences then builds each weapon's damage
 * table by type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// WeaponConfigs
/// </summary>
[System.Serializable]
public class WeaponConfigs : IDatabaseConfig
{
	public WeaponConfig[] Configs;

	public WeaponConfigs() {}

	public WeaponConfig Get(string id)
	{
		for (int i = 0; i < Configs.Length; i++)
		{
			if (Configs[i].ID == id)
			{
				return Configs[i];
			}
		}

		// Unlike the mob lookup, an unknown ID is also logged as an error before null is returned.
		Debug.LogError( "Weapon not found " + id );
		return null;
	}

	/// <summary>
	/// Init data
	/// </summary>
	public bool Initialize(ref string message)
	{
		List<string> ids = new List<string>();
		
		for (int i = 0; i < Configs.Length; i++)
		{
			// The duplicate check runs before each entry's own Initialize, and the first failure
			// stops the whole pass.
			if (ids.Contains(Configs[i].ID))
			{
				message += "WeaponConfigs | Initialize duplicated weapon " + Configs[i].ID + "\n";
				return false;
			}

			if (!Configs[i].Initialize(ref message))
			{
				message += "WeaponConfigs | Initialize " + Configs[i].ID + " failed\n";
				return false;
			}

			ids.Add(Configs[i].ID);
		}

		return true;
	}

	/// <summary>
	/// Resolves all references.
	/// </summary>
	public bool ResolveReferences(ref string message)
	{
		for (int i = 0; i < Configs.Length; i++)
		{
			if (!Configs[i].ResolveReferences(ref message))
			{
				message += "MobConfigs | ResolveReferences " + Configs[i].ID + " failed\n";
				return false;
			}
		}

		return true;
	}
}
