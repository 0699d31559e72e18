/// <summary>
/// Герой и моб. Только разнные общие параметры. 
/// </summary>
[System.Serializable]
public class MovableUnitConfig : UnitConfig
{
	public float Speed = 1;
	public float SpeedPerLevel;
	public float Noise = 1;

	public MovableUnitConfig() {}

	/// <summary>
	/// Init data
	/// </summary>
	public override bool Initialize(ref string message)
	{
		// Both overrides only forward to UnitConfig, so speed and noise values are not checked
		// here.
		return base.Initialize(ref message);
	}

	/// <summary>
	/// Resolves all references.
	/// </summary>
	public override bool ResolveReferences(ref string message)
	{
		return base.ResolveReferences(ref message);
	}
}
