/*
 * Mob unit settings with a mob type, plus a way to derive a copy scaled by difficulty.
 */
using System;

[Serializable]
public class MobConfig : MovableUnitConfig {
    public MobType MobType;

    public MobConfig()
    {
    }

    /// <summary>
    /// Multiplies health, attack speed, speed and their per-level growth by difficulty, and carries
    /// every other listed field over unchanged; angular speed is not scaled. Example: difficulty
    /// 1.5 turns Health 200 into 300 and Speed 4 into 6. The original object is left as it was.
    /// </summary>
    public MobConfig CreateWithDifficulty(float difficulty)
    {
        return new MobConfig()
        {
            Health = difficulty * Health, 
            HealthPerLevel = difficulty * HealthPerLevel, 
            AttackSpeed = difficulty * AttackSpeed, 
            AttackSpeedPerLevel = difficulty * AttackSpeedPerLevel, 
            Speed = Speed * difficulty,
            SpeedPerLevel = SpeedPerLevel * difficulty,
            
            ID = ID,
            SoundDeath = SoundDeath,
            VisibililtyZone = VisibililtyZone,
            WeaponID = WeaponID,
            Armors = Armors,
            BattleSkills = BattleSkills,
            Noise = Noise,
            MobType = MobType,
            AngularSpeed = AngularSpeed,
            AngularSpeedPerLevel = AngularSpeedPerLevel,
            ThrowDistance = ThrowDistance,
            AidKitPocketCount = AidKitPocketCount,
            GrenadePocketCount = GrenadePocketCount,
            UseDistance = UseDistance
        };
    }
}
