// Stand-in for the EZ GUI asset's UIListItemContainer, a list item holding other controls (the asset is
// not on this machine): its text is the text of the first SpriteText under it.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }

	/// <summary>The callers run it by hand before adding the item to a list; there is nothing to gather here.</summary>
	public void Start()
	{
	}

	/// <summary>The text of the first SpriteText on this object or under it (active or not); one is made on a
	/// child "spriteText" when a text is set and there is none.</summary>
	public string Text
	{
		get
		{
			SpriteText label = Label();
			return label == null ? string.Empty : label.Text;
		}
		set
		{
			SpriteText label = Label();
			if (label == null)
			{
				var child = new GameObject("spriteText");
				child.transform.SetParent(transform, false);
				label = child.AddComponent<SpriteText>();
			}
			label.Text = value;
		}
	}

	SpriteText Label()
	{
		SpriteText[] labels = GetComponentsInChildren<SpriteText>(true);
		return labels.Length > 0 ? labels[0] : null;
	}
}
