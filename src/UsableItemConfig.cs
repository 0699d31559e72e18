/*
 * Adds a target restriction config to the common item fields; the aid kit and grenade configs
 * derive from it.
 */
using System;

[Serializable]
public class UsableItemConfig : ItemConfig
{
	public TargetRestrictionConfig Restriction;

	public UsableItemConfig()
		: base()
	{
	}
}
