/*
 * Usable healing item config holding a heal amount and a relative flag; its initialization always
 * succeeds.
 */
using System;

[Serializable]
public class AidKitItemConfig : UsableItemConfig
{
	public float Health;
	public bool Relative;

	public AidKitItemConfig()
		: base()
	{
	}
	
	public override bool Initialize(ref string message)
	{
		return true;
	}
}
