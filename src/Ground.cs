/*
 * On wake, replaces the ground material's main texture with one loaded from Resources, using the
 * Maps folder when HD is set and Maps/Normal otherwise.
 */
using System;
using UnityEngine;

public class Ground : MonoBehaviour
{
    void Awake()
    {
        String textureName = Config.HD ? "Maps/" + renderer.sharedMaterial.name : "Maps/Normal/" + renderer.sharedMaterial.name;

        Texture2D texture = Resources.Load<Texture2D>(textureName);
        renderer.material.SetTexture("_MainTex", texture);
    }
}
