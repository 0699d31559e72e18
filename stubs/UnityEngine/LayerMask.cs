// Stand-in for the Unity engine's LayerMask (the engine is not on this machine): a set of layers as bits.
namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;
	}
}
