/*
 * Moves this marker to follow an entity's local position every frame at a fixed height; Play shows
 * it for a target and Stop hides it.
 */
using UnityEngine;

public class TargetEffect : MonoBehaviour
{
	Transform TM;
	void Awake()
	{
		TM = transform;
	}
	void Start()
	{
		gameObject.SetActive(false);
	}
	Entity _Target;
	public void Play(Entity target)
	{
		_Target = target;
		gameObject.SetActive(true);
	}
	public void Stop()
	{
		_Target = null;
		gameObject.SetActive(false);
	}
	void LateUpdate()
	{
		if (_Target != null)
		{
			var targetPos = _Target.TM.localPosition;
			// Only x and z follow the target; height is pinned at 41 in local space.
			targetPos.y = 41;
			TM.localPosition = targetPos;
		}
	}
}
