/// <summary>
/// WeaponConfig
/// </summary>
[System.Serializable]
public class WeaponConfig : IDatabaseConfig
{
	public string ID;
	public WeaponType WeaponType;
	public WeaponDamageConfig[] Damage;
	public bool CanWalk;
	public float Range;

	public float Accuracy;
	public float CriticalProbability;
	public float CriticalMultiplier;

	public int ProjectileCount;
	public float ProjectileTime;

	public float SectorAngle;

    public bool MultipleTargets;
    public bool Pierce;

	public EffectName ShootEffect;
	public SoundEffectName Sound;
	public EffectName TracerEffect;

	/// <summary>
	/// The damage entries indexed by DamageArmorType value. ResolveReferences fills this, so
	/// GetDamage needs that call first.
	/// </summary>
	WeaponDamageConfig[] _Damage;

	public bool Initialize(ref string message)
	{
		if (string.IsNullOrEmpty(this.ID))
		{
			message += "WeaponConfig | Initialize " + ID + " couldn't be empty!\n";
			return false;
		}

		return true;
	}

	public bool ResolveReferences(ref string message)
	{
		// There is one slot per damage type below Count. A type listed twice fails on its second
		// occurrence and leaves the table partly filled.
		_Damage = new WeaponDamageConfig[(int)DamageArmorType.Count];

		for (int i = 0; i < Damage.Length; i++)
		{
			WeaponDamageConfig damage = Damage[i];
			if (_Damage[(int)damage.DamageType] != null)
			{
				message += "WeaponConfig | ResolveReferences weapon " + ID + " duplicate damageType " + damage.DamageType + "!\n";
				return false;
			}

			_Damage[(int)damage.DamageType] = damage;
		}

		return true;
	}

	public WeaponDamageConfig GetDamage(DamageArmorType damageType)
	{
		// A damage type the weapon does not list gives null.
		return _Damage[(int)damageType];
	}
}
