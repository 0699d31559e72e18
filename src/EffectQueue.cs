/*
 * Plays named effects through the cache manager one after another, spaced by each entry's delay.
 * Add plays an effect at once when the queue is idle and empty, and otherwise queues it. Update
 * must be called every frame with the elapsed time; it counts the timer down and releases at most
 * one queued effect per call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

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
		// With an idle, empty queue the effect plays at once and its delay gates the next one.
		if(_Timer <= 0f && _Queue.Count == 0) {
			_Timer = delay;
			CacheManager.Instance.Get(name, _ParentTM, true);
		} else {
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
			CacheManager.Instance.Get(entry.Name, _ParentTM, true);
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
