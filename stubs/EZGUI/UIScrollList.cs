// Stand-in for the EZ GUI asset's UIScrollList (the asset is not on this machine): an ordered list of items
// (IUIListObject) that are its child objects, in list order, so `show` prints them under the list's path.
// Nothing scrolls: a scroll to an item ends at once, sets SnappedItem and calls the snapped handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	/// <summary>The shortest time of an animated scroll, in seconds; scrolls take no time here.</summary>
	public float minSnapDuration = 0.25f;

	List<IUIListObject> _Items = new List<IUIListObject>();
	bool _Adopted;
	Action<IUIListObject> _Snapped;

	/// <summary>The item the last scroll ended on; null before any scroll or once that item is removed.</summary>
	public IUIListObject SnappedItem { get; private set; }

	public int Count { get { Adopt(); return _Items.Count; } }

	/// <summary>Takes in the items placed under the list in the scene: its child objects carrying an
	/// IUIListObject, in child order. Only the first call (or the first use of the list) does this.</summary>
	public void Start() { Adopt(); }

	void Adopt()
	{
		if (_Adopted) return;
		_Adopted = true;
		var found = new List<IUIListObject>();
		foreach (Transform child in transform)
		{
			IUIListObject item = child.gameObject.GetComponent<IUIListObject>();
			if (item != null && Find(item) < 0) found.Add(item);
		}
		_Items.InsertRange(0, found);
		Renumber();
	}

	/// <summary>Adds the list object on that game object at the end; an object without one is reported.</summary>
	public void AddItem(GameObject go)
	{
		IUIListObject item = go == null ? null : go.GetComponent<IUIListObject>();
		if (item == null)
		{
			Debug.LogError("UIScrollList " + name + ": the object added has no IUIListObject");
			return;
		}
		AddItem(item);
	}

	public void AddItem(IUIListObject item) { InsertItem(item, Count); }

	/// <summary>Puts the item at that place (cut to 0..Count), makes it an active child of the list and
	/// renumbers the items. An item already in the list moves.</summary>
	public void InsertItem(IUIListObject item, int index)
	{
		Adopt();
		if (item == null) return;
		int at = Find(item);
		if (at >= 0) _Items.RemoveAt(at);
		index = Mathf.Clamp(index, 0, _Items.Count);
		_Items.Insert(index, item);
		GameObject go = item.gameObject;
		if (go.transform.parent != transform) go.transform.SetParent(transform, false);
		if (!go.activeSelf) go.SetActive(true);
		Renumber();
	}

	/// <summary>Takes the item at that place out of the list; an index out of range does nothing. The item is
	/// destroyed, or else taken out of the list's objects and deactivated until it is added again.</summary>
	public void RemoveItem(int index, bool destroy)
	{
		Adopt();
		if (index < 0 || index >= _Items.Count) return;
		IUIListObject item = _Items[index];
		_Items.RemoveAt(index);
		if (SnappedItem == item) SnappedItem = null;
		GameObject go = item.gameObject;
		if (destroy) Destroy(go);
		else
		{
			go.SetActive(false);
			go.transform.SetParent(null, false);
		}
		Renumber();
	}

	/// <summary>Removes every item, as RemoveItem does.</summary>
	public void ClearList(bool destroy)
	{
		for (int i = Count - 1; i >= 0; i--) RemoveItem(i, destroy);
	}

	/// <summary>The item at that place, or null when out of range.</summary>
	public IUIListObject GetItem(int index)
	{
		Adopt();
		return index >= 0 && index < _Items.Count ? _Items[index] : null;
	}

	/// <summary>Scrolls to the item at that place; an index out of range does nothing.</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		IUIListObject item = GetItem(index);
		if (item != null) ScrollToItem(item, scrollTime);
	}

	public void ScrollToItem(IUIListObject item) { ScrollToItem(item, minSnapDuration); }

	/// <summary>Snaps to the item at once, whatever the time, and calls the snapped handlers; an item not in
	/// the list does nothing.</summary>
	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		Adopt();
		if (item == null || Find(item) < 0) return;
		SnappedItem = item;
		if (_Snapped != null) _Snapped(item);
	}

	/// <summary>Adds a handler called with the item each scroll ends on (a handler added twice is called twice).</summary>
	public void AddItemSnappedDelegate(Action<IUIListObject> handler) { _Snapped += handler; }

	/// <summary>Removes a handler added by AddItemSnappedDelegate (once for each time it was added).</summary>
	public void RemoveItemSnappedDelegate(Action<IUIListObject> handler) { _Snapped -= handler; }

	/// <summary>Lays the items out; nothing is drawn, so there is nothing to do.</summary>
	public void PositionItems() { }

	/// <summary>Lays the items out again; nothing to do, as PositionItems.</summary>
	public void RepositionItems() { }

	// By reference: destroyed objects compare equal to each other.
	int Find(IUIListObject item) { return _Items.FindIndex(x => ReferenceEquals(x, item)); }

	// Each item gets its place as Index, and the items stay the last children of the list, in list order.
	void Renumber()
	{
		for (int i = 0; i < _Items.Count; i++)
		{
			_Items[i].Index = i;
			Transform t = _Items[i].gameObject.transform;
			transform.Children.Remove(t);
			transform.Children.Add(t);
		}
	}
}
