/*
 * Renders the fog camera into a quarter-resolution texture and shows it over the screen. With
 * ColorFog set, the default, this is a full-screen sprite; otherwise it is an image-effect blit.
 * In sprite mode the camera clears to a grey of Intencity2x, and the component disables itself in
 * Start so OnRenderImage stops running. UpdateParams keeps the camera's orthographic size and the
 * sprite's aspect in step.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class FogOfWar : MonoBehaviour
{
	public const float Intencity = 0.7f;
	public const float Intencity2x = 0.6f;

	public Material ImageEffect;
	public Camera CameraFOW;

	public SimpleSprite SpritePicture;
	public Material Modulate2x;

	bool ColorFog = true;

	void Awake()
	{
		// For example, a 1920x1080 screen gives a 480x270 texture.
		int w = Screen.width / 4;
		int h = Screen.height / 4;

		RenderTexture renderTexture = new RenderTexture(w, h, 16, RenderTextureFormat.Default);
		renderTexture.useMipMap = false;
		CameraFOW.targetTexture = renderTexture;

		if(ColorFog) {
			CameraFOW.backgroundColor = new Color(Intencity2x, Intencity2x, Intencity2x, 1.0f);
			Modulate2x.mainTexture = renderTexture;
			SpritePicture.IgnoreResolution = true;
			SpritePicture.SetSize(Screen.width, Screen.height);
			SpritePicture.SetLowerLeftPixel(0, h);
			SpritePicture.SetPixelDimensions(w, h);
			SpritePicture.SetPixelToUV(renderTexture);
			SpritePicture.gameObject.SetActive(true);
		}
		else {
			CameraFOW.backgroundColor = Color.black;
			ImageEffect.SetTexture("_FogTexture", renderTexture);
		}
	}

	void Start()
	{
		if(ColorFog)
			enabled = false;
	}

	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		if(!ColorFog)
		{
			ImageEffect.SetFloat("_Intencity", FogOfWar.Intencity);
			Graphics.Blit(src, dest, ImageEffect);
		}
	}

	public void UpdateParams(Vector3 position, float size)
	{
		CameraFOW.orthographicSize = size;
		// With size 10 on a 16:9 screen, the sprite becomes about 35.6 by 20 units.
		float height = size * 2.0f;
		SpritePicture.SetSize(height * Screen.width / Screen.height, height);
	}
}
