/// <summary>
/// Герой и моб. Только разнные общие параметры. 
/// </summary>
[System.Serializable]
public class UnitConfig : IDatabaseConfig
{
	public string ID;
	public float Health = 50;
	public float HealthPerLevel = 1;

	public ZoneParams VisibililtyZone;

	public string WeaponID;
	public float AttackSpeed = 0.5f;
	public float AttackSpeedPerLevel = 0.05f;
	public float AngularSpeed = 240; //degree per second
	public float AngularSpeedPerLevel = 10;
	public ArmorConfig[] Armors;
	public string[] BattleSkills;
	public SoundEffectName SoundDeath;
	public float GrenadePocketCount;
	public float AidKitPocketCount;

	public float ThrowDistance;
	public float UseDistance;

	/// <summary>
	/// Init data
	/// </summary>
	public virtual bool Initialize(ref string message)
	{
		// Each check appends to message instead of returning early, so one call reports every
		// problem in this config.
		if (string.IsNullOrEmpty(this.ID))
		{
			message += "UnitConfig | " + ID + " couldn't be empty!\n";
		}
		
		if (string.IsNullOrEmpty(this.WeaponID))
		{
			message += "UnitConfig | " + ID + " weapon not assigned!\n";
		}

		//Validate armor
		System.Collections.Generic.List<DamageArmorType> armorTypes = new System.Collections.Generic.List<DamageArmorType>();
		for (int i = 0; i < Armors.Length; i++)
		{
			if (armorTypes.Contains(Armors[i].ArmorType))
			{
				// An armor type listed three times produces two lines, one for each extra copy.
				message += "UnitConfig | " + ID + " duplicate armore " + Armors[i].ArmorType + "!\n";
			}
			else
			{
				armorTypes.Add(Armors[i].ArmorType);
			}
		}

		for (int i = 0; i < BattleSkills.Length; i++)
		{
			if (string.IsNullOrEmpty(BattleSkills[i]))
			{
				message += "UnitConfig | " + ID + " BattleSkill[ " + i + " ] couldn't be empty!\n";
			}
		}

		// Success is judged on the whole message, not just this call's additions, so text already
		// in it makes this return false.
		return string.IsNullOrEmpty(message);
	}

	/// <summary>
	/// Resolves all references.
	/// </summary>
	public virtual bool ResolveReferences(ref string message)
	{
		for (int i = 0; i < BattleSkills.Length; i++)
		{
			// Every battle skill ID must name an entry in DataBase.SkillConfigs. Each missing one
			// adds a line, and all of them are checked before returning.
			if (DataBase.SkillConfigs[BattleSkills[i]] == null)
			{
				message += "UnitConfig | ResolveReferences " + ID + " BattleSkill " + BattleSkills[i] + " not found!\n";
			}
		}

		return string.IsNullOrEmpty(message);
	}
}
