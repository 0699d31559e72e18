/*
 * Item config that adds a single parameter entry and no validation beyond the base.
 */
using System;

[Serializable]
public class ItemHelmConfig : ItemConfig
{
	public ParameterTypeConfig Parameter;

	public ItemHelmConfig()
		: base()
	{
	}
}
