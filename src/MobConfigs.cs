/*
 * Holds all mob configs and finds them by ID, returning null when none matches. Validation runs in
 * two passes: Initialize checks each entry and rejects duplicate IDs, and then ResolveReferences
 * links each entry to other database data.
 */
using System.Collections.Generic;

[System.Serializable]
public class MobConfigs : IDatabaseConfig
{
	public MobConfig[] Configs;

	public MobConfigs() {}

	/// <summary>
	/// Gets the configuration.
	/// </summary>
	public MobConfig Get(string id)
	{
		for (int i = 0; i < Configs.Length; i++)
		{
			if (Configs[i].ID == id)
			{
				return Configs[i];
			}
		}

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
			// The duplicate check runs before the entry's own Initialize, so a repeated ID fails
			// at once. Any failure appends a line naming the mob and stops the pass.
			if (ids.Contains(Configs[i].ID))
			{
				message += "MobConfigs | duplicated mob " + Configs[i].ID + "\n";
				return false;
			}

			if (!Configs[i].Initialize(ref message))
			{
				message += "MobConfigs | " + Configs[i].ID + " Initialize failed\n";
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
