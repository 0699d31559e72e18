/// <summary>
/// Damage amount for one armor type; Amount starts at zero.
/// </summary>
public class DamageInfo
{
    public DamageArmorType DamageType;
    public float Amount;

    public DamageInfo(DamageArmorType damageType)
    {
        this.DamageType = damageType;

    }
}
