// Stand-in for the Unity engine's Random (the engine is not on this machine): seedable; an int range
// excludes its maximum, a float range includes it.
namespace UnityEngine
{
	public static class Random
	{
		static int _Seed = 1;
		static System.Random _Random = new System.Random(1);

		public static int seed
		{
			get { return _Seed; }
			set { _Seed = value; _Random = new System.Random(value); }
		}

		public static float value { get { return (float)_Random.NextDouble(); } }

		public static int Range(int min, int max) { return max <= min ? min : _Random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)_Random.NextDouble() * (max - min); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
