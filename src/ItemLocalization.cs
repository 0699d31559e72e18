/*
 * Localized item text keyed and sorted by Type, whose description template is filled from an item
 * config.
 */
using System;

[Serializable]
public class ItemLocalization : IComparable<ItemLocalization>
{
	public string Type;
	public string Name;
	public string Description;

	public ItemLocalization()
	{
	}

	/// <summary>
	/// A null config yields a fixed warning string instead of a description.
	/// </summary>
	public string GetDiscription(ItemConfig config)
	{
		if (config == null)
		{
			UnityEngine.Debug.LogWarning("ItemConfig not found!");
			return "ItemConfig not found!";
		}
		else
		{
			return config.GetDescription(Description);
		}
	}

	public int CompareTo(ItemLocalization other)
	{
		return ConfigHelper.AlphanumericComparison(this.Type, other.Type);
	}
}
