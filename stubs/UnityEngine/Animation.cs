// Stand-in for the Unity engine's Animation (the engine is not on this machine): no clips, only the clock of
// a play: it plays for one second.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		const float Length = 1f;
		bool _Played;
		float _Start;

		public bool Play()
		{
			_Played = true;
			_Start = Time.time;
			return true;
		}

		public bool isPlaying { get { return _Played && Time.time < _Start + Length; } }
	}
}
