// Stand-in for the EZ GUI asset's SpriteRoot, the base of its sprites (the asset is not on this machine):
// a sprite is only shown or hidden and tinted here; nothing is drawn.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	/// <summary>True when the sprites use the normal (not the HD) atlases.</summary>
	public static bool NormalResolution;

	/// <summary>The sprite's width, set by a scene builder (0 when not set).</summary>
	public float width;

	bool _Hidden;
	Color _Color = Color.white;

	public virtual void Hide(bool value) { _Hidden = value; }
	public bool IsHidden() { return _Hidden; }
	public bool IsVisible { get { return !_Hidden; } }

	/// <summary>The tint (alpha included).</summary>
	public Color Color
	{
		get { return _Color; }
		set { _Color = value; }
	}

	public void SetColor(Color value) { _Color = value; }
}
