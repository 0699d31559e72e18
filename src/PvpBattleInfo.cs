/*
 * Records who took part in a PvP battle and its result fields. AddPlayer copies a hero's type,
 * stats and slot, and reads the profile ID and skill list from the owner's Photon custom
 * properties. It files the record both under the hero's team list and by network player ID. A
 * lookup by ID goes through the dictionary, and a lookup by PhotonPlayer scans a combined list
 * with red players first, then blue.
 */
using System.Collections.Generic;
using UnityEngine;

public class PvpBattleInfo
{
	
	public string MapID;
	public TeamType WinTeam;
	public bool Finished;
	public int GameTime;
	public List<PvpBattlePlayerInfo> RedTeam;
	public List<PvpBattlePlayerInfo> BlueTeam;

	private Dictionary<TeamType, List<PvpBattlePlayerInfo>> _Teams;
	private Dictionary<int, PvpBattlePlayerInfo> _Players;

	public PvpBattleInfo()
	{
		RedTeam = new List<PvpBattlePlayerInfo>();
		BlueTeam = new List<PvpBattlePlayerInfo>();
		_Players = new Dictionary<int, PvpBattlePlayerInfo>();
		_Teams = new Dictionary<TeamType, List<PvpBattlePlayerInfo>>();
		// The team map holds the same list objects as RedTeam and BlueTeam, so adding through the
		// map also shows up in those public fields.
		_Teams.Add(TeamType.Blue, BlueTeam);
		_Teams.Add(TeamType.Red, RedTeam);
	}

	public void AddPlayer(Hero hero)
	{
		PvpBattlePlayerInfo info = new PvpBattlePlayerInfo();
		info.Hero = hero.HeroType;
		info.Stats = hero.Stats;
		info.SlotIndex = hero.SlotIndex;

	    PhotonPlayer owner = hero.Owner;

	    info.ProfileID = (string) owner.customProperties[PlayerProperties.ID];
        // Power is the number of points spent in the owner's serialized skill list.
        info.Power = XML.DeserializeFromString<SkillDataList>((string)owner.customProperties[PlayerProperties.Skills]).SpendPoints();
		info.NetworkID = owner.ID;
        info.NetworkPlayer = owner;
        // A team other than Blue or Red throws here, before the ID map is updated.
        _Teams[hero.Team].Add(info);
		// A second hero with the same owner ID replaces the earlier ID entry, but the earlier
		// record stays in its team list.
		_Players[owner.ID] = info;
	}

	public PvpBattlePlayerInfo GetPlayer(int id)
	{
		if (_Players.ContainsKey(id))
		{
			return _Players[id];
		}

		Debug.LogError("Player " + id + " not found!");
		return null;
	}

	public PvpBattlePlayerInfo GetPlayer(PhotonPlayer player)
	{
		List<PvpBattlePlayerInfo> list = GetPlayersList();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].NetworkPlayer == player)
			{
				return list[i];
			}
		}

        // When no record matches, a null player returns null without logging.
        if (player != null)
        {
		    Debug.LogError("Player " + player.name + " not found!");
        }
		return null;
	}

    public List<PvpBattlePlayerInfo> GetPlayersList()
    {
        List<PvpBattlePlayerInfo> list = new List<PvpBattlePlayerInfo>();
        list.AddRange(RedTeam);
        list.AddRange(BlueTeam);

        return list;
    }
}

/// <summary>
/// Per-player battle record; Level starts at 1.
/// </summary>
public class PvpBattlePlayerInfo
{
	public string ProfileID;
	public string Name;	
	public int Power;	
	public int Level;
	public int SlotIndex;
    public HeroType Hero;
	public int NetworkID;
	public bool Disconnected;
	public HeroStats Stats;
    public PhotonPlayer NetworkPlayer;

    public PvpBattlePlayerInfo()
    {
        Level = 1;
    }
}
