using UnityEngine;

/// <summary>
/// Loads a battle map: a PvP arena the room agreed on, or a PvE mission played offline.
/// </summary>
public static class LoaderScene
{
	public static void LoadLevel(string level)
	{
		Application.LoadLevel(level);
	}

	/// <summary>
	/// A mission of the selected hero's pack: the battle runs offline, with the local player in slot 0 carrying
	/// the hero's skills, on the mission's map.
	/// </summary>
	public static void LoadPveLevel(int missionIndex)
	{
		Config.PVP = false;
		Profile.Instance.CurrentMission = missionIndex;
		MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(missionIndex);

		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(mission.MapID);
		var props = new ExitGames.Client.Photon.Hashtable();
		props[PlayerProperties.Slot] = (byte)0;
		props[PlayerProperties.Skills] = XML.SerializeToString(Profile.Instance.SelectedHeroData.Skills);
		PhotonNetwork.player.SetCustomProperties(props);

		LoadLevel(mission.MapID);
	}
}
