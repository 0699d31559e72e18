/*
 * Wearable item config carrying a list of parameter entries, which are validated one by one at
 * initialization and looked up by parameter type.
 */
using System;

[Serializable]
public class GarmentItemConfig : ItemConfig
{
	public ParameterTypeConfig[] Parameters;

	public GarmentItemConfig()
		: base()
	{
	}

	/// <summary>
	/// Linear scan that returns the first entry whose type matches, or null when none does; a later
	/// entry of the same type is never returned.
	/// </summary>
	public ParameterTypeConfig Get(ParameterType type)
	{
		for (int i = 0; i < Parameters.Length; i++)
		{
			if (Parameters[i].ParameterType == type)
			{
				return Parameters[i];
			}
		}

		return null;
	}

	public override bool Initialize(ref string message)
	{
		for (int i = 0; i < Parameters.Length; i++)
		{
			if (Parameters[i].Initialize(ref message) == false)
			{
				message += "ItemGarmentConfig Parameter[" + i + "] invalid!\n";
				return false;
			}
		}

		return true;
	}
}
