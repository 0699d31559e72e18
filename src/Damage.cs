/*
 * Holds one amount per DamageArmorType, kept negative, plus a critical flag and a multiplier; the
 * constructor fills every slot. GetTotalDamage sums the raw amounts, Modify scales them, and
 * CalculateDamage applies the multiplier and the target's armor parameter for each type.
 */
using UnityEngine;

public class Damage
{
    public DamageInfo[] Damages;
    public bool Critical;
    public float Multiplier;

    private Entity _Owner;

    public Damage(Entity owner)
    {
        _Owner = owner;
        Damages = new DamageInfo[(int)DamageArmorType.Count];
        for (int i = 0; i < Damages.Length; ++i)
        {
            Damages[i] = new DamageInfo((DamageArmorType)i);
        }
    }

    public float GetTotalDamage()
    {
        float total = 0;
        for (int i = 0; i < Damages.Length; ++i)
        {
            DamageInfo dmg = Damages[i];
            if (dmg.Amount == 0.0f)
                continue;
            // Amounts are meant to be negative; a positive one is logged yet still counted.
            if (dmg.Amount > 0)
            {
                Debug.LogError("Damage incorrect " + _Owner.name + " damage " + dmg.DamageType);
            }
            total += dmg.Amount;
        }
        return total;
    }
    
    public void Modify(float multiplier)
    {
        for (int i = 0; i < Damages.Length; ++i)
        {
            // DamageInfo is a class, so this writes into the array entry; only negative amounts
            // are scaled.
            DamageInfo dmg = Damages[i];
            if (dmg.Amount < 0.0f)
            {
                dmg.Amount *= multiplier;
            }
        }
    }

    public float CalculateDamage(Entity target)
    {
        float damage = 0;
        for (int i = 0; i < Damages.Length; ++i)
        {
            DamageInfo info = Damages[i];
            if (info.Amount == 0.0f)
                continue;
            if (info.Amount > 0)
            {
                Debug.LogError("Damage incorrect " + target.name + " damage " + info.DamageType);
            }
            
            ParameterType parameter = ConfigHelper.GetArmorParameter(info.DamageType);
            float value = Multiplier * info.Amount;
            float armor = target.GetParameterValue(parameter, value);
            // Both values are negative here, so Min keeps the bigger hit: armor can cut damage
            // only down to value times MinDamageCoefAfterArmor. With value -10 and a coefficient
            // of 0.2, an armor result of -1 becomes -2.
            value = Mathf.Min(armor, value * DataBase.CommonConfig.MinDamageCoefAfterArmor);
            damage += value;
        }
        return damage;
    }

    public Entity Owner
    {
        get { return _Owner; }
    }
}
