/*
 * Item base type whose targeted Use overloads do nothing unless overridden.
 */
using UnityEngine;

public class UsableItem : Item {
	public UsableItem(string name, Unit unit) : base(name, unit) { }
	public virtual void Use(Vector3 pos) { }
	public virtual void Use(Entity target) { }
}
