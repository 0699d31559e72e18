// Stand-in for the EZ GUI asset's SpriteRoot, the base of its sprites (the asset is not on this machine):
// a sprite is only shown or hidden here; nothing is drawn.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	/// <summary>True when the sprites use the normal (not the HD) atlases.</summary>
	public static bool NormalResolution;

	bool _Hidden;

	public virtual void Hide(bool value) { _Hidden = value; }
	public bool IsHidden() { return _Hidden; }
}
