// Stand-in for the EZ GUI asset's UVAnimation, one named animation of a sprite (the asset is not on this
// machine): no frames are drawn; it only counts its frames over time, as the sprite playing it steps it.
public class UVAnimation
{
	public string name = string.Empty;
	/// <summary>How many more times the animation runs after its first pass: 0 once, -1 without end.</summary>
	public int loopCycles;
	/// <summary>Frames a second.</summary>
	public float framerate = 15f;
	/// <summary>The number of frames, set by a scene builder; 0 when unknown, and then the frame stays where
	/// it is put and one pass lasts one frame's time.</summary>
	public int frameCount;

	int _Frame;
	float _FrameTime;
	int _Cycles;

	public int GetCurPosition() { return _Frame; }

	/// <summary>Starts a pass again at that frame.</summary>
	internal void Reset(int frame)
	{
		SetCurrentFrame(frame);
		_FrameTime = 0f;
		_Cycles = 0;
	}

	internal void SetCurrentFrame(int frame)
	{
		_Frame = frameCount > 0 ? UnityEngine.Mathf.Clamp(frame, 0, frameCount - 1) : frame;
	}

	/// <summary>Runs the animation dt seconds on; false once its last pass has ended (it stays at its last frame).</summary>
	internal bool Step(float dt)
	{
		if (framerate <= 0f) return true;
		_FrameTime += dt;
		float frameLength = 1f / framerate;
		while (_FrameTime >= frameLength)
		{
			_FrameTime -= frameLength;
			if (frameCount > 0 && _Frame + 1 < frameCount)
			{
				_Frame++;
				continue;
			}
			if (loopCycles >= 0 && _Cycles >= loopCycles) return false;
			if (loopCycles >= 0) _Cycles++;
			if (frameCount > 0) _Frame = 0;
		}
		return true;
	}

	/// <summary>A copy with its own frame and pass count, for a cloned sprite.</summary>
	internal UVAnimation Copy() { return (UVAnimation)MemberwiseClone(); }
}
