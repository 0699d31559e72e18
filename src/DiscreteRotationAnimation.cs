using UnityEngine;

/// <summary>
/// A waiting spinner: while shown it turns by a fixed step a few times a second.
/// </summary>
public class DiscreteRotationAnimation : MonoBehaviour
{
	public float Step = 30f;
	public float Interval = 0.1f;

	private float _Timer;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		_Timer += Time.deltaTime;
		if (_Timer >= Interval)
		{
			_Timer -= Interval;
			transform.Rotate(0f, 0f, -Step);
		}
	}
}
