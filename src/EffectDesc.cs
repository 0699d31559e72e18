/*
 * Serializable descriptors set in the inspector. EffectDesc gives an effect's prefab, its
 * preloaded pool size and its playback flags, with per-particle-system overrides listed in
 * Specials.
 */
using UnityEngine;

[System.Serializable]
public class ParticleSystemDescription
{
	public string Name;
	public bool ApplyRotation;
	public bool ApplyOffset;
	public Vector3 Offset;
	public bool ApplyStartSize;
}

[System.Serializable]
public class EffectDesc
{
	public EffectName Name;
	public GameObject Prefab;
	public int DefaultCount;
	public bool Looped;
	public bool InterruptAllowed;
	public ParticleSystemDescription[] Specials;
}
