/*
 * Pooled floating caption that shows text with an animation and optional particles. It either
 * follows a parent transform or stays at a fixed position. Being inactive means being in the
 * cache. LateUpdate keeps the position in sync and returns the object to the cache once the
 * animation stops.
 */
using UnityEngine;

public class CaptionEffect : MonoBehaviour, ICacheable
{
	public Animation Anim;
	public SpriteText Text;
	
	public ParticleSystem Particles;
	
	private Transform _ParentTM;
	private Transform _TM;
	
	private Vector3 _Position;

	private float _Y;
	private void Awake()
	{
		_TM = transform;
		// The prefab's starting height is kept so that every placement reuses it instead of the
		// parent's height.
		_Y = _TM.localPosition.y;
	}
	
	public bool InCache
	{
		get
		{
			return !gameObject.activeSelf;
		}
	}
	
	public void PutToCache()
	{
		gameObject.SetActive(false);
	}
	
	public void ExtractFromCache()
	{
		gameObject.SetActive(true);
	}
	
	public void Play(string caption, Transform parentTM, float scale = 1f)
	{
		_ParentTM = parentTM;
		_Position = _ParentTM.localPosition;
		
		Play(caption, scale);
	}
	
	public void Play(string caption, Vector3 pos, float scale = 1f)
	{
		_Position = pos;
		_ParentTM = null;
		
		Play(caption, scale);
	}
	
	private void Play(string caption, float scale)
	{
		Text.Text = caption;
		UpdatePosition();
		
		Anim.Play();
		
		if (Particles != null)
		{
			Particles.Play(true);
		}
		// It is called directly so that position and text color apply in the same frame the
		// caption starts.
		LateUpdate();
	}
	
	private void UpdatePosition()
	{
		_Position.y = _Y;
		_TM.localPosition = _Position;
	}
	
	private void LateUpdate()
	{
		Text.Color = Text.color;
		if (_ParentTM != null)
		{
			_Position = _ParentTM.localPosition;
			UpdatePosition();
		}
		
		if (!Anim.isPlaying)
		{
			PutToCache();
		}
	}
}
