// Stand-in for the EZ GUI asset's SpriteRoot, the base of its sprites (the asset is not on this machine).
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	/// <summary>True when the sprites use the normal (not the HD) atlases.</summary>
	public static bool NormalResolution;
}
