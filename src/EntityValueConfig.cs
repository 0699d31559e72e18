/*
 * Pairs an entity type with money and experience formulas for XML storage.
 */
using System;

[Serializable]
public class EntityValueConfig
{
    public EntityType Type;
    public FormulaConfig Money;
    public FormulaConfig Experience;

    public EntityValueConfig()
    {
    }

    public EntityValueConfig(EntityType type, float money, int experience)
    {
    }
}
