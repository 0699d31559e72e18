/*
 * Shows the overlay that waits for other players: the room title, the elapsed game time and how
 * many players have loaded the level. While enabled it subscribes to World.Instance.OnSecond, and
 * each tick refreshes the timer and the count. Start runs one refresh at once so the text is
 * filled before the first tick.
 */
using UnityEngine;

public class WaitingGUI : MonoBehaviour
{
    public SpriteText RoomName;
    public SpriteText Count;
    public SpriteText Timer;
    public SpriteText Title;

    void Awake()
    {
        Camera cam = GameObject.Find("CameraGUI").GetComponent<Camera>();

        Vector3 pos = cam.transform.position;
        // Takes the GUI camera's world X and Y as its local position while keeping its own Z.
        pos.z = transform.localPosition.z;

        transform.localPosition = pos;

        Title.Text = Localization.Get(StringName.WaitOtherPLayers);
    }

    void Start()
    {
        if ((int)PhotonNetwork.room.customProperties[RoomProperties.MatchType] == (int)MatchType.Random)
        {
            RoomName.Text = Localization.Get(StringName.RandomRoomTitle);
        }
        else
        {
            RoomName.Text = PhotonNetwork.room.name;
        }

        OnSecond();
        Setup();
    }

    void OnEnable()
    {
        World.Instance.OnSecond += OnSecond;
    }

    /// <summary>
    /// Unsubscribes on disable; OnEnable subscribes again when the overlay shows again.
    /// </summary>
    void OnDisable()
    {
        World.Instance.OnSecond -= OnSecond;
    }

    void OnSecond()
    {
        // Negative game time is shown as zero.
        if (World.Instance.GameTime < 0)
        {
            Timer.Text = CommonUtils.ConvertTimeToString(0);
        }
        else
        {
            Timer.Text = CommonUtils.ConvertTimeToString(World.Instance.GameTime);
        }

        Setup();
    }

    public void Setup()
    {
        int count = 0;
        int total = 0;

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer player = PhotonNetwork.playerList[i];

            // Only entries whose player type is Player count toward either number.
            bool isPlayer = (int)player.customProperties[PlayerProperties.PlayerType] == (int)PlayerType.Player;
            if (isPlayer)
            {
                total++;

                bool loaded = (bool)player.customProperties[PlayerProperties.LevelLoaded];
                if (loaded)
                {
                    count++;
                }
            }
        }

        // Example: three counted players of whom two have loaded show "2 / 3".
        Count.Text = count + " / " + total;
    }
}
