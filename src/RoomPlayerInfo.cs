/*
 * One player's entry in a room. CompareTo orders entries by team, then hero, then skill points,
 * each in ascending numeric order.
 */
using System;

/// <summary>
/// Расширеная информация об игроке. Для ладдера.
/// </summary>
[System.Serializable]
public class RoomPlayerInfo : System.IComparable<RoomPlayerInfo>
{
	public int ID;
	/// <summary>
	/// The slot stays 255 until one is assigned.
	/// </summary>
	public byte Slot = 255;
	public TeamType Team;
	
	public HeroType Hero = HeroType.None;
	public int SkillPoints;
	
	public bool IsBot;
	
	public RoomPlayerInfo() {}
	
	public int CompareTo(RoomPlayerInfo other)
	{
		if (Team != other.Team)
		{
			// Subtracting the enum values gives the sign, so the lower team value sorts first.
			return (int)Team - (int)other.Team;
		}
		else if (Hero != other.Hero)
		{
			return (int)Hero - (int)other.Hero;
		}
		else if (SkillPoints != other.SkillPoints)
		{
			return SkillPoints - other.SkillPoints;
		}
	
		return 0;
	}
}
