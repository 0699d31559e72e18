/*
 * Staggers captions for one entity so they do not play on top of each other. The first caption
 * plays at once and starts a countdown. Later captions wait in FIFO order, and each plays when the
 * countdown runs out, adding its own delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaptionEffectQueue
{
	public const float DefaultDelay = 0.15f;
	
	private class Entry
	{
		public CaptionEffectName Name;
		public string Caption;
		public float Delay;
		
		public Entry(CaptionEffectName name, string caption, float delay)
		{
			Name = name;
			Caption = caption;
			Delay = delay;
		}
	}
	
	public bool IsEmpty
	{
		get
		{
			return _NextTimer <= 0 && _Queue.Count == 0;
		}
	}
	
	public int ID
	{
		get
		{
			return _ID;
		}
	}
	
	public Transform ParentTM
	{
		get
		{
			return _ParentTM;
		}
	}
	
	private int _ID;
	
	private Queue<Entry> _Queue;
	private Transform _ParentTM;
	private Vector3 _Position;
	private float _NextTimer;
	
	public CaptionEffectQueue(int id, Transform parentTransform)
	{
		_ID = id;
		_Queue = new Queue<Entry>();
		
		_ParentTM = parentTransform;
		_Position = _ParentTM.localPosition;
	}
	
	public CaptionEffectQueue(int id, Vector3 pos)
	{
		_ID = id;
		_Queue = new Queue<Entry>();
		_Position = pos;
	}
	
	public void Add(CaptionEffectName name, string caption, float delay = DefaultDelay)
	{
		if (_NextTimer <= 0f && _Queue.Count == 0)
		{
			_NextTimer += delay;
			Play(name, caption);
		}
		else
		{
			Entry entry = new Entry(name, caption, delay);
			_Queue.Enqueue(entry);
		}
	}
	
	public void Update(float deltaTime)
	{
		_NextTimer -= deltaTime;
		
		// At most one entry plays per call, and leftover time carries over. With a 0.15 s delay
		// and 0.1 s frames, the timer goes to 0.05, then -0.05, and the next entry sets it to
		// 0.10.
		if (_NextTimer <= 0f && _Queue.Count > 0)
		{
			Entry entry = _Queue.Dequeue();
			_NextTimer += entry.Delay;
			Play(entry.Name, entry.Caption);
		}
	}

	private void Play(CaptionEffectName name, string caption)
	{
		if (_ParentTM == null)
		{
			CaptionEffectManager.Play(name, caption, _Position);
		}
		else
		{
			CaptionEffectManager.Play(name, caption, _ParentTM);
		}
	}
}
