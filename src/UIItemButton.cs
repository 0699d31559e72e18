/*
 * Displays one inventory slot as a clickable icon made of a picture sprite created in Awake, a
 * background and an amount label. Assigning Slot moves the OnUpdated subscription from the old
 * slot to the new one and redraws. Slot updates, drag-state changes and re-enabling all redraw the
 * button. While dragging, the count shown is one less than the slot holds.
 */
using UnityEngine;

public class UIItemButton : MonoBehaviour 
{
	public GameObject ItemPicturePrefab;
	public SpriteText Amount;
	public PackedSprite Back;
	PackedSprite _Picture;
	public UsableSlot _Slot;

	bool _IsDragging;
	Collider _Collider;

	/// <summary>
	/// Creates the picture as a child placed slightly in front (negative z) of the button.
	/// UpdateGui and UpdatePicture depend on the _Picture and _Collider values set here.
	/// </summary>
	void Awake ()
	{
		GameObject iconItem = Instantiate (ItemPicturePrefab) as GameObject;
		iconItem.transform.parent = transform;
		iconItem.transform.localPosition = new Vector3 (0, 0, -0.1f); 
		iconItem.transform.localScale = new Vector3 (1, 1, 1); 

		_Picture = iconItem.GetComponent<PackedSprite> (); 
		_Picture.Start ();
		_Collider = collider;
	}

	public bool IsDragging 
	{
		get 
		{
			return _IsDragging; 
		}
		set
		{
			if (_IsDragging == value)
				return;
			_IsDragging = value;
			UpdateGui ();
		}
	}

	public PackedSprite Picture 
	{
		get
		{ 
			return _Picture; 
		}
	}
	
	public UsableSlot Slot 
	{
		get 
		{
			return _Slot; 
		}
		set
		{
			if (_Slot == value)
				return;
			if( _Slot != null ) 
			{
				_Slot.OnUpdated -= OnSlotUpdated;
			}

			_Slot = value;

			if( _Slot != null ) 
			{
				_Slot.OnUpdated += OnSlotUpdated;
			}
			UpdateGui ();
		}
	}

	void OnSlotUpdated (InventorySlot obj)
	{
		UpdateGui ();
	}

	void UpdateGui()
	{
		// An empty or missing slot disables the collider and hides every part of the button.
		if( _Slot == null || _Slot.IsEmpty ) 
		{
			_Collider.enabled = false;
			Back.Hide( true );
			Amount.Hide( true );
			_Picture.Hide( true );
		}
		else
		{
			_Collider.enabled = true;
			Back.Hide( false );

			if( _IsDragging ) 
			{
				// For example, dragging from a slot of 3 shows 2. With a slot of 1 the label
				// hides, because the dragged item is the only one.
				Amount.Hide( _Slot.Amount <= 1 );
				Amount.Text = (_Slot.Amount - 1).ToString ();
			}
			else
			{
				Amount.Hide( false );
				Amount.Text = _Slot.Amount.ToString ();
			}
			UpdatePicture ();
		}
	}

	void UpdatePicture()
	{
		if( _Slot == null || _Slot.IsEmpty ) 
			return;
		
		// An item with no animation matching its name keeps the picture hidden and only logs a
		// warning.
		bool avail = _Picture.GetAnim (_Slot.Item.Name) != null;
		_Picture.Hide ( !avail || ( _IsDragging && _Slot.Amount <= 1 )  );
		
		if( avail ) 
		{
			_Picture.PlayAnim (_Slot.Item.Name); 
		} 
		else 
		{
			Debug.LogWarning( "Picture " + _Slot.Item.Name + " not found!" );
		}
	}

	void OnEnable ()
	{
		UpdatePicture ();
	}

	/// <summary>
	/// Detaches from the slot so it no longer calls back into a destroyed button.
	/// </summary>
	void OnDestroy ()
	{
		if( _Slot != null )
		{
			_Slot.OnUpdated -= OnSlotUpdated;
		}
	}
} 
