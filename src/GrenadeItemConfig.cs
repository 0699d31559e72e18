/*
 * Throwable item config whose damage entries are validated and then indexed by damage type into a
 * fixed-size table, so GetDamage reads one slot instead of scanning.
 */
using System;

[Serializable]
public class GrenadeItemConfig : UsableItemConfig
{
	public WeaponDamageConfig[] Damage;
	public float Radius;
	public string[] BuffIDs;
	public EffectName VisualEffectID;
	public SoundEffectName SoundEffectID;

	/// <summary>
	/// Sized to DamageArmorType.Count; slots for types with no entry stay null, and a later entry
	/// of the same type overwrites an earlier one.
	/// </summary>
	private WeaponDamageConfig[] _Damage;

	public GrenadeItemConfig()
		: base()
	{
	}
	
	public override bool Initialize(ref string message)
	{
		_Damage = new WeaponDamageConfig[(int)DamageArmorType.Count];

		for (int i = 0; i < Damage.Length; i++)
		{
			WeaponDamageConfig cfg = Damage[i];

			if (cfg.Initialize(ref message) == false)
			{
				message += "ItemGrenadeConfig Damage[" + i + "] invalid!\n";
				return false;
			}

			_Damage[(int)cfg.DamageType] = cfg;
		}
		return true;
	}

	public WeaponDamageConfig GetDamage(DamageArmorType damageType)
	{
		// Returns null for a type with no entry, and is valid only after Initialize has built the
		// table.
		return _Damage[(int)damageType];
	}

	public WeaponDamageConfig[] GetDamages()
	{
		return _Damage;
	}
}
