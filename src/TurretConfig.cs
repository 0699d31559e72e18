/// <summary>
/// A unit config for a turret that adds its team, its mount type and its rotation tuning.
/// </summary>
[System.Serializable]
public class TurretConfig : UnitConfig
{
	public TeamType Team;
	/// <summary>
	/// Together with Team, this is the key TurretConfigs.Get searches by.
	/// </summary>
	public TurretMountType MountType;
	public float AngularAcceleration;
	public float AngularBreaking;
	
	public TurretConfig() {}
}
