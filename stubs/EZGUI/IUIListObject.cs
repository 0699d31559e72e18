// Stand-in for the EZ GUI asset's IUIListObject, an item of a UIScrollList (the asset is not on this
// machine): its place in the list, kept current by the list, and the object it is on.
using UnityEngine;

public interface IUIListObject
{
	/// <summary>The item's place in its list, from 0; the list sets it.</summary>
	int Index { get; set; }

	GameObject gameObject { get; }
}
