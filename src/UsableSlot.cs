/*
 * Slot whose Use applies the item's effect only on the server, then consumes one from the stack.
 */
using UnityEngine;

public class UsableSlot : InventorySlot {
	public UsableSlot(Unit owner, SlotType type) : base(owner, type) { }
	public UsableItem UsableItem { get { return _Item as UsableItem; } }
	public void Use(Vector3 target) {
		if (World.IsServer) UsableItem.Use(target);
		Use();
	}
	public void Use(Entity target) {
		if (World.IsServer) UsableItem.Use(target);
		Use();
	}
	/// <summary>
	/// Runs whether or not this is the server, and resets the slot once it is empty.
	/// </summary>
	private void Use() {
		Amount--;
		if (IsEmpty) Reset();
	}
}
