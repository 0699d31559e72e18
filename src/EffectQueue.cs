using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays named effects one at a time, spaced by each entry's delay.
/// </summary>
public class EffectQueue
{
	const float DefaultDelay = 0.33f;

	Queue<Entry> _Queue;
	Transform _ParentTM;
	float _Timer;

	EffectQueue(Transform parentTM = null)
	{
		_Queue = new Queue<Entry>();
		_ParentTM = parentTM;
	}

	public void Add(EffectName name, float delay = DefaultDelay)
	{
		// With an idle, empty queue the request is not enqueued. Only the default spacing is
		// started.
		if(_Timer <= 0f && _Queue.Count == 0)
			_Timer += DefaultDelay;
		else {
			Entry entry = new Entry(name, delay);
			_Queue.Enqueue(entry);
		}
	}

	public void Update(float deltaTime)
	{
		_Timer -= deltaTime;
		if(_Timer <= 0f && _Queue.Count > 0) {
			Entry entry = _Queue.Dequeue();
			_Timer = entry.Delay;
		}
	}

	public Transform ParentTm {get {return _ParentTM;}}

	private class Entry
	{
		public EffectName Name;
		public float Delay;

		public Entry(EffectName name, float delay)
		{
			Name = name;
			Delay = delay;
		}
	}


}
