// Stand-in for the EZ GUI asset's AutoSpriteBase, the base of its animated sprites and controls (the asset is
// not on this machine): which animation plays, at which frame, and whether it is still running. Nothing is
// drawn; the frames only advance with the frame time.
using System.Collections.Generic;
using UnityEngine;

public class AutoSpriteBase : SpriteRoot
{
	/// <summary>The sprite's animations, set by a scene builder (entries may be left null).</summary>
	public UVAnimation[] animations = new UVAnimation[0];
	/// <summary>Whether the first animation plays when the sprite wakes (a sprite built with animations then shows).</summary>
	public bool playAnimOnStart = true;

	// Animations asked for that are not in `animations`: there is no art here, so any name or index the code
	// asks for gets one, made on demand and kept.
	readonly Dictionary<string, UVAnimation> _MadeByName = new Dictionary<string, UVAnimation>();
	readonly Dictionary<int, UVAnimation> _MadeByIndex = new Dictionary<int, UVAnimation>();

	UVAnimation _CurAnim;
	bool _Playing;

	void Awake()
	{
		// A clone shares the original's animation objects until here: give it its own, with nothing playing.
		_CurAnim = null;
		_Playing = false;
		_FrameSet = false;
		if (animations == null) return;
		for (int i = 0; i < animations.Length; i++)
			if (animations[i] != null) animations[i] = animations[i].Copy();
		if (playAnimOnStart && animations.Length > 0 && animations[0] != null)
		{
			Play(animations[0], 0);
			_FrameSet = true;
		}
	}

	/// <summary>The callers run it by hand before looking animations up; nothing is left to build by then.</summary>
	public void Start()
	{
		if (animations == null) animations = new UVAnimation[0];
	}

	void Update()
	{
		if (_Playing && _CurAnim != null && !_CurAnim.Step(Time.deltaTime)) _Playing = false;
	}

	/// <summary>The animation of that name; never null (one is made if the sprite has none of that name).</summary>
	public UVAnimation GetAnim(string name)
	{
		if (animations != null)
			foreach (UVAnimation a in animations)
				if (a != null && a.name == name) return a;
		UVAnimation made;
		if (!_MadeByName.TryGetValue(name, out made))
		{
			made = new UVAnimation { name = name };
			_MadeByName[name] = made;
		}
		return made;
	}

	UVAnimation AnimAt(int index)
	{
		if (animations != null && index >= 0 && index < animations.Length)
		{
			if (animations[index] == null) animations[index] = new UVAnimation();
			return animations[index];
		}
		UVAnimation made;
		if (!_MadeByIndex.TryGetValue(index, out made))
		{
			made = new UVAnimation { name = index.ToString() };
			_MadeByIndex[index] = made;
		}
		return made;
	}

	public void PlayAnim(string name) { Play(GetAnim(name), 0); }
	public void PlayAnim(string name, int frame) { Play(GetAnim(name), frame); }
	public void PlayAnim(int index) { Play(AnimAt(index), 0); }

	void Play(UVAnimation anim, int frame)
	{
		_CurAnim = anim;
		anim.Reset(frame);
		_Playing = true;
	}

	/// <summary>Stops at the current frame; a later PlayAnim starts again.</summary>
	public void PauseAnim() { _Playing = false; }

	public bool IsAnimating() { return _Playing; }

	/// <summary>The animation played last, or null before any.</summary>
	public UVAnimation GetCurAnim() { return _CurAnim; }

	/// <summary>Puts the current animation at that frame; nothing without a current animation.</summary>
	public void SetCurFrame(int frame)
	{
		// A sprite shows its first animation until another is played.
		if (_CurAnim == null) _CurAnim = AnimAt(0);
		_CurAnim.SetCurrentFrame(frame);
		_FrameSet = true;
	}

	/// <summary>Set once a frame was chosen for the sprite: it then shows a state, such as a medal or a mark.</summary>
	protected bool _FrameSet;

	/// <summary>Sets the frames a second of the current animation.</summary>
	public void SetFramerate(float fps)
	{
		if (_CurAnim != null) _CurAnim.framerate = fps;
	}
}
