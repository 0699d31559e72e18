// Stand-in for the EZ GUI asset's UIProgressBar (the asset is not on this machine): `show` prints its value.
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase, IShown
{
	float _Value;

	/// <summary>0..1</summary>
	public float Value
	{
		get { return _Value; }
		set { _Value = Mathf.Clamp01(value); }
	}

	string IShown.Shown { get { return IsHidden() ? null : Mathf.RoundToInt(_Value * 100f) + "%"; } }
}
