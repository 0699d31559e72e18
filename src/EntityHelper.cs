/*
 * Static filters that decide whether an effect from one entity may apply to another, first by team
 * relation and then by entity type. CanApply chains the two checks with the target type first; the
 * overload with applyToSelf decides the owner's own case separately.
 */
using Rpg.Behavior;
using System;
using UnityEngine;

public static class EntityHelper
{
    // ====================================================================================== //

    public static bool CanApply(Entity owner, Entity entity, EntityType[] entityTypes, TargetType targetType, bool applyToSelf)
    {
        // The owner itself is judged only by applyToSelf; team and type lists are not consulted.
        if (entity == owner)
        {
            return applyToSelf;
        }

        var checkTargetType = CheckTargetType(owner, entity, targetType);
        if (!checkTargetType)
        {
            return false;
        }

        return CheckEntityType(entity, entityTypes);
    }

    // ====================================================================================== //

    public static bool CanApply(Entity owner, Entity entity, EntityType[] entityTypes, TargetType targetType)
    {
        // There is no self case here: the owner is judged like any other target, so it passes All
        // and Ally and fails Enemy.
        var checkTargetType = CheckTargetType(owner, entity, targetType);
        if (!checkTargetType)
        {
            return false;
        }

        return CheckEntityType(entity, entityTypes);
    }

    // ====================================================================================== //

    public static bool CheckTargetType(Entity owner, Entity entity, TargetType targetType)
    {
        switch (targetType)
        {
            case TargetType.All: return true;
            case TargetType.Ally: return entity.Team == owner.Team;
            case TargetType.Enemy: return entity.Team != owner.Team;
            // Any other TargetType value throws instead of falling back to a default.
            default: throw new NotImplementedException(targetType.ToString());
        }
    }

    // ====================================================================================== //

    public static bool CheckEntityType(Entity entity, EntityType[] entityTypes)
    {
        // An empty list means no type restriction, so every entity passes.
        if (entityTypes.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < entityTypes.Length; i++)
        {
            if (entityTypes[i] == entity.Type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Inverse of CheckEntityType: here the list names excluded types, so a match returns false and
    /// an empty list still allows everything.
    /// </summary>
    public static bool CheckEntityIsAllowed(Entity entity, EntityType[] entityTypes)
    {
        if (entityTypes.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < entityTypes.Length; i++)
        {
            if (entityTypes[i] == entity.Type)
            {
                return false;
            }
        }

        return true;
    }
}
