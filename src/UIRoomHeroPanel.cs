/*
 * Fills one room slot from a RoomPlayerInfo and turns its two buttons into requests that carry the
 * slot's PhotonPlayer. Setup decides which buttons work, while the handlers wired in Awake look
 * the player up again by ID at click time.
 */
using UnityEngine;

/// <summary>
/// A slot of a team in a room: the player on it with the hero and skill points; the master client may move the
/// player to the other team or kick them.
/// </summary>
public class UIRoomHeroPanel : MonoBehaviour
{
	public SpriteText PlayerName;
	public SpriteText HeroName;
	public SpriteText Points;
	public UIButton ChangeTeamButton;
	public UIButton KickButton;

	public System.Action<PhotonPlayer> OnChangeTeamRequest;
	public System.Action<PhotonPlayer> OnKickRequest;

	private RoomPlayerInfo _Player;

	public RoomPlayerInfo Player
	{
		get { return _Player; }
	}

	public int SkillsPoints
	{
		get { return _Player == null ? 0 : _Player.SkillPoints; }
	}

	private void Awake()
	{
		ChangeTeamButton.OnClick += id => Request(OnChangeTeamRequest);
		KickButton.OnClick += id => Request(OnKickRequest);
	}

	public void Setup(RoomPlayerInfo player, MatchType match, int slot, TeamType team)
	{
		_Player = player;
		// A bot or an empty slot gets no PhotonPlayer, which leaves both buttons disabled; a bot
		// or an unfound player shows the generic localized name.
		PhotonPlayer photonPlayer = player == null || player.IsBot ? null : PhotonPlayer.Find(player.ID);
		PlayerName.Text = player == null ? string.Empty : (photonPlayer != null ? photonPlayer.name : Localization.Get(StringName.Player));
		HeroName.Text = player == null || player.Hero == HeroType.None ? string.Empty : Localization.GetHero(player.Hero).Name;
		Points.Text = player == null ? string.Empty : player.SkillPoints.ToString();
		bool master = PhotonNetwork.isMasterClient && photonPlayer != null;
		ChangeTeamButton.controlIsEnabled = master;
		// The master may move itself but not kick itself; the && stops a null photonPlayer from
		// being read.
		KickButton.controlIsEnabled = master && !photonPlayer.isLocal;
	}

	public void Disable()
	{
		ChangeTeamButton.controlIsEnabled = false;
		KickButton.controlIsEnabled = false;
	}

	private void Request(System.Action<PhotonPlayer> request)
	{
		// A player who left after Setup is not found, so no request is sent.
		PhotonPlayer player = _Player == null ? null : PhotonPlayer.Find(_Player.ID);
		if (player != null && request != null)
		{
			request(player);
		}
	}
}
