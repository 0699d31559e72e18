/// <summary>
/// Short fade effect that destroys its object when fade-out ends.
/// </summary>
public class NoiseEffect : FadeEffect
{
	protected override void Awake()
	{
		base.Awake();

		FadeInTime = 0.02f;
		ShowTime = 0.2f;
		FadeOutTime = 0.2f;

		_Destroy = true;
	}

	protected override void Start()
	{
	}
}
