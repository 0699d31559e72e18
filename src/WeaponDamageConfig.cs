/// <summary>
/// The damage a weapon deals for one DamageArmorType, up to DamageMax. Initialize rejects Count,
/// which only sizes the per-type damage table in WeaponConfig.
/// </summary>
[System.Serializable]
public class WeaponDamageConfig
{
	public DamageArmorType DamageType;
	public float DamageMax;
	
	public WeaponDamageConfig() {}
	public WeaponDamageConfig(DamageArmorType type) {DamageType = type;}
	public WeaponDamageConfig(DamageArmorType type, float damage) {DamageType = type; DamageMax = damage;}

	public bool Initialize(ref string message)
	{
		if (this.DamageType == DamageArmorType.Count)
		{
			message += "ParameterType " + DamageType + " invalid!\n";
			return false;
		}

		return true;
	}
}
