/*
 * Hero settings for a mission: skill points, allied heroes and enemy heroes. The defaults give one
 * enemy hero drawn from four types and three additional skill points. Initialize accepts any
 * values.
 */
using System;

[Serializable]
public partial class MissionHeroConfig : IDatabaseConfig {
    public int SkillPoints;

    public int AllyHeroCount;
    public HeroType[] AllyHeroes;

    public int EnemyHeroCount = 1;
    public HeroType[] EnemyHeroes = new[] { HeroType.VDV, HeroType.Lara, HeroType.Dasha, HeroType.Guard };
    public int AdditionalSkillPoints = 3;

    public bool Initialize(ref string message)
    {
        return true;
    }

    public bool ResolveReferences(ref string message)
    {
        return true;
    }
}
