/*
 * Draws one inventory slot and redraws it whenever the assigned slot raises its update event. The
 * Slot property moves that subscription from the old slot to the new one. OnSlotUpdated handles
 * three states: no slot, an empty slot showing a placeholder frame for its type, and a filled slot
 * showing the item picture and amount.
 */
using UnityEngine;

public class UIInventoryButton : MonoBehaviour
{
    #region Public Exposed To Editor
    public UIButton Button;
    public SpriteText AmountText;
    public PackedSprite Print;

    private PackedSprite _Picture;

    public GameObject ItemPicturePrefab;
    #endregion Public Exposed To Editor

    #region Private Vars
    /// <summary>
    /// Assigning this field directly skips the event subscription, though Start still draws the
    /// slot once.
    /// </summary>
    public InventorySlot _Slot;
    #endregion Private Vars

    #region UnityEvents

    private void Awake()
    {
        GameObject item = Instantiate(ItemPicturePrefab) as GameObject;
        item.transform.parent = transform;
        item.transform.localPosition = new Vector3(0, 0, -0.1f);
        _Picture = item.GetComponent<PackedSprite>();
    }
    public void Start()
    {
        OnSlotUpdated(_Slot);
    }
    private void OnDestroy()
    {
        if (_Slot != null)
        {
            _Slot.OnUpdated -= OnSlotUpdated;
        }
    }
    #endregion UnityEvents

    #region Private Funcs
    public InventorySlot Slot
    {
        get
        {
            return _Slot;
        }
        set
        {
            // Assigning the same slot again changes nothing, so the handler is never added twice.
            if (_Slot == value)
            {
                return;
            }

            if (_Slot != null)
            {
                _Slot.OnUpdated -= OnSlotUpdated;
            }

            _Slot = value;

            if (_Slot != null)
            {
                _Slot.OnUpdated += OnSlotUpdated;
            }

            OnSlotUpdated(_Slot);
        }
    }
    #endregion Private Funcs

    #region Private Events
    private void OnSlotUpdated(InventorySlot slot)
    {
        if (_Slot == null)
        {
            AmountText.Text = string.Empty;
            _Picture.Hide(true);
            Print.gameObject.SetActive(false);
        }
        else if (_Slot.IsEmpty)
        {
            _Picture.Hide(true);
            Print.gameObject.SetActive(true);
            Print.PlayAnim(0);
            // The placeholder frame index is the numeric value of the slot type.
            Print.SetCurFrame((int)_Slot.Type);
            // Garment slots show no count; other empty slots show "0/" followed by their capacity.
            if(ItemHelper.IsInventoryType(_Slot.Type, InventoryType.Garment))
            {
                AmountText.Text = string.Empty;
            }
            else
            {
                AmountText.Text = "0/" + slot.GetAllowableCount();
            }
        }
        else
        {
            Print.gameObject.SetActive(false);
            string itemName = _Slot.Item.Config.Name;  
            if(ItemHelper.IsInventoryType(_Slot.Type, InventoryType.Garment))
            {
                AmountText.Text = string.Empty;
            }
            else
            {
                // Example: 3 items in a slot that allows 5 shows "3/5".
                AmountText.Text = slot.Amount + "/" + slot.GetAllowableCount();
            }
 
            bool hasAnim = _Picture.GetAnim(itemName) != null;
            // With no animation named after the item, the picture stays hidden and a warning is
            // logged.
            _Picture.Hide(!hasAnim);
            if (hasAnim)
            {                
                _Picture.PlayAnim(itemName);
            }
            else
            {
                Debug.LogWarning("Picture " + itemName + " not found!");
            }
        }
    }
    #endregion Private Events
}
