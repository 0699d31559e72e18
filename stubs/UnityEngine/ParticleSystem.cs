// Stand-in for the Unity engine's ParticleSystem (the engine is not on this machine): no particles, only the
// clock of a play: a system that does not loop is alive for one second after Play, a looping one until Stop.
using System.Linq;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		const float Duration = 1f;
		bool _Playing;
		float _Start;

		public bool loop { get; set; }
		public float startRotation { get; set; }
		public float startSize { get; set; } = 1f;

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps._Playing = true;
				ps._Start = Time.time;
			}
		}

		public void Stop() { foreach (ParticleSystem ps in Systems(true)) ps._Playing = false; }
		public void Clear() { }

		public new bool IsAlive(bool withChildren) { return Systems(withChildren).Any(ps => ps.Running); }

		bool Running { get { return _Playing && (loop || Time.time < _Start + Duration); } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
