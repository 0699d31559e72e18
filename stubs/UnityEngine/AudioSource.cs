// Stand-in for the Unity engine's audio (the engine is not on this machine): nothing is heard; a source plays
// its clip for the clip's length of real time.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool _Playing;
		float _Start;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public AudioRolloffMode rolloffMode { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		public bool isPlaying { get { return _Playing && clip != null && Time.unscaledTime < _Start + clip.length; } }

		public void Play()
		{
			_Playing = true;
			_Start = Time.unscaledTime;
		}
		public void Stop() { _Playing = false; }
		public void PlayOneShot(AudioClip oneShot) { }
	}

	/// <summary>A sound of one second; there is no sound data.</summary>
	public class AudioClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AudioListener : Behaviour { }

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
}
