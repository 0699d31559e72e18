/*
 * A fade effect whose short timings are fixed after the base Awake runs.
 */
using UnityEngine;

public class FireEffect : FadeEffect
{
	protected override void Awake()
	{
		base.Awake();

		FadeInTime = 0.02f;
		ShowTime = 0.02f;
		FadeOutTime = 0.12f;
	}
}
