using Rpg.Behavior;
using System;

[Serializable]
public class TargetRestrictionConfig
{
    /// <summary>
    /// Gets a value indicating whether this instance is apply to self.
    /// </summary>
    /// <value><c>true</c> if is apply to self; otherwise, <c>false</c>.</value>
    public bool ApplyToSelf;
    /// <summary>
    /// Gets the type of the aim.
    /// </summary>
    /// <value>The type of the aim.</value>
    public AimType AimType;
    /// <summary>
    /// Gets the type of the target.
    /// </summary>
    /// <value>The non-aimable type of the target.</value>
    public TargetType TargetType;
    /// <summary>
    /// Gets the target types.
    /// </summary>
    /// <value>The target types.</value>
    public EntityType[] EntityTypes;
}
