/*
 * Holds all turret configs and validates them in the same two passes as the other config sets.
 * Lookup is by team and mount type rather than by ID.
 */
using System.Collections.Generic;

[System.Serializable]
public class TurretConfigs : IDatabaseConfig
{
	public TurretConfig[] Configs;

	public TurretConfigs() {}

	/// <summary>
	/// Gets the configuration.
	/// </summary>
	public TurretConfig Get(TeamType team, TurretMountType mountType)
	{
		for (int i = 0; i < Configs.Length; i++)
		{
			// The first entry that matches both team and mount type is returned; null if none
			// does.
			if (Configs[i].Team == team && Configs[i].MountType == mountType)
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
			// IDs must be unique even though Get never searches by ID. The first duplicate or
			// failed entry stops validation.
			if (ids.Contains(Configs[i].ID))
			{
				message += "TurretConfigs | duplicated turret " + Configs[i].ID + "\n";
				return false;
			}

			if (!Configs[i].Initialize(ref message))
			{
				message += "TurretConfigs | " + Configs[i].ID + " Initialize failed\n";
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
				message += "TurretConfigs | ResolveReferences " + Configs[i].ID + " failed\n";
				return false;
			}
		}

		return true;
	}
}
