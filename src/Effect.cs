/*
 * Wraps a pooled group of child particle systems as one effect. Init binds the descriptor and
 * finds the named special systems, saving their start rotation and offset. ExtractFromCache then
 * activates and plays every system, adding the effect's yaw to specials flagged for rotation.
 * About once a second LateUpdate checks whether the systems have finished; when they have, it
 * raises OnComplete and pools the effect through PutToCache. Init must run before ExtractFromCache
 * and SetStartSize, which index its arrays.
 */
using UnityEngine;
using System;

public class Effect : MonoBehaviour, ICacheable
{
	ParticleSystem[] _Objects;
	ParticleSystem[] _Specials;
	float[] _SpecialStartRotation;
	Vector3[] _SpecialStartOffset;
	public Transform ParentTM;
	public bool DisposeOnEnd;

	Transform _TM;
	float _DrawAltitude;
	EffectDesc _Desc;
	float _Timer;

	public Action<Effect> OnComplete;

	void Awake()
	{
		_Objects = gameObject.GetComponentsInChildren<ParticleSystem>();
		_TM = transform;
		// The authored local height is kept, so following ParentTM moves the effect only in x and
		// z.
		_DrawAltitude = _TM.localPosition.y;
	}

	public void Init(EffectDesc desc)
	{
		_Desc = desc;
		if(_Desc.Looped)
			SetLoop(true);
		_Specials = new ParticleSystem[desc.Specials.Length];
		_SpecialStartRotation = new float[_Specials.Length];
		_SpecialStartOffset = new Vector3[_Specials.Length];
		for(int i=0; i < desc.Specials.Length; i++) {
			_Specials[i] = Find(desc.Specials[i].Name);
			_SpecialStartRotation[i] = _Specials[i].startRotation;
			_SpecialStartOffset[i] = _Specials[i].transform.localPosition;
		}
	}

	ParticleSystem Find(string name)
	{
		for(int i=0; i < _Objects.Length; i++)
			if(_Objects[i].name == name)
				return _Objects[i];
		Debug.LogError("Particle System " + _Objects[0].name + " does not contain " + name);
		return null;
	}

	void LateUpdate()
	{
		if(ParentTM != null) {
			Vector3 pos = ParentTM.position;
			pos.y = _DrawAltitude;
			_TM.localPosition = pos;
		}
		_Timer += Time.deltaTime;
		if(_Timer < 1f)
			return;
		_Timer = 0f;
		// IsAlive(true) includes children, so the first system found stands for the whole group.
		bool alive = _Objects[0].IsAlive(true);
		if(alive == false) {
			if(OnComplete != null)
				OnComplete(this);
			PutToCache();
		}
	}

	public void SetStartSize(float startSize)
	{
		for(int i=0; i < _Specials.Length; i++)
			if(_Desc.Specials[i].ApplyStartSize)
				_Specials[i].startSize = startSize;
	}

	public void EndLoopedEffect()
	{
		if(!_Desc.Looped)
			return;

		DisposeOnEnd = true;
		// If interruption is allowed, the effect is pooled at once. Otherwise looping is switched
		// off, so the current cycle plays out and the alive check pools the effect.
		if(_Desc.InterruptAllowed)
			PutToCache();
		else
			SetLoop(false);
	}

	void SetLoop(bool value)
	{
		for(int i=0; i < _Objects.Length; i++)
			_Objects[i].loop = value;
	}

	public void SetVisible(bool value)
	{
		for(int i=0; i < _Objects.Length; i++)
			_Objects[i].renderer.enabled = value;
	}

	public void PutToCache()
	{
		if(DisposeOnEnd)
			ParentTM = null;

		for(int i=0; i < _Objects.Length; i++) {
			_Objects[i].renderer.enabled = true;
			_Objects[i].Stop();
			_Objects[i].Clear();
			_Objects[i].gameObject.SetActive(false);
		}

		// important! restore looped flag
		if(_Desc.Looped)
			SetLoop(true);
	}

	public void ExtractFromCache()
	{
		// The root holds _Objects[0], so pooling deactivates it too; an active root means the
		// effect is already in use.
		if(gameObject.activeSelf) {
			Debug.Log("Effect active " + name);
			return;
		}

		for(int i=0; i < _Specials.Length; i++) {
			if(_Desc.Specials[i].ApplyRotation) {
				// Adds the effect's yaw in radians to the special's authored start rotation. For
				// example, 90 degrees plus 0.5 gives about 2.07.
				float radianRotation = Mathf.Deg2Rad * _TM.localEulerAngles.y + _SpecialStartRotation[i];
				_Specials[i].startRotation = radianRotation;
			}
		}

		for(int i=0; i < _Objects.Length; i++) {
			_Objects[i].gameObject.SetActive(true);
		}
		_Objects[0].Play();
	}

	public bool Looped {
		get {return _Desc.Looped;}
	}

}
