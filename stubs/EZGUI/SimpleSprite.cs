// Stand-in for the EZ GUI asset's SimpleSprite, a sprite showing one fixed part of a texture (the asset is
// not on this machine): nothing is drawn, so its size, pixel area and clipping are taken and not used.
using UnityEngine;

public class SimpleSprite : SpriteRoot
{
	public bool IgnoreResolution;
	public Rect3D ClippingRect;

	public void SetSize(float width, float height) { }
	public void SetLowerLeftPixel(float x, float y) { }
	public void SetPixelDimensions(float width, float height) { }
	public void SetPixelToUV(Texture texture) { }
}
