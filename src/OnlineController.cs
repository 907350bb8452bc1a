using System.Collections;
using UnityEngine;

/// <summary>
/// Joins the game server's rooms and plays the moves that come from them.
/// </summary>
public class OnlineController : Singleton<OnlineController>
{
    /// <summary>The room's event of a turn passed without a card.</summary>
    public const byte PASS_EVENT = 23;

    [HideInInspector]
    public SelectPlayerPopup.CreateType joinType;

    void Start()
    {
        PhotonNetwork.OnEventCall += OnEvent;
        ResetAvatarName();
    }

    /// <summary>
    /// The player's id, made once and kept.
    /// </summary>
    public static string GetUniqueID()
    {
        string uid = PlayerPrefs.GetString(GameManager.UID, string.Empty);
        if (uid.Length == 0)
        {
            uid = System.Guid.NewGuid().ToString("N").Substring(0, 8);
            PlayerPrefs.SetString(GameManager.UID, uid);
        }
        return uid;
    }

    public void UnoJoinSafeRoom()
    {
        JoinRandom(SelectPlayerPopup.CreateType.SAFE);
    }

    public void UnoJoinStandardRoom()
    {
        JoinRandom(SelectPlayerPopup.CreateType.STANDARD);
    }

    public void UnoJoinHighRollerRoom()
    {
        JoinRandom(SelectPlayerPopup.CreateType.HIGHROLLER);
    }

    /// <summary>
    /// Tournament: any room, paid by the number of players.
    /// </summary>
    public void UnoJoinTournamentRoom()
    {
        JoinRandom(SelectPlayerPopup.CreateType.TOURNAMENT);
    }

    private Hashtable RoomProperties()
    {
        if (joinType == SelectPlayerPopup.CreateType.TOURNAMENT)
            return null;
        return new Hashtable { { "bet", (int)joinType } };
    }

    private void JoinRandom(SelectPlayerPopup.CreateType type)
    {
        joinType = type;
        PhotonNetwork.JoinRandomRoom(RoomProperties(), 0);
    }

    /// <summary>
    /// No room of that kind to join: make one and wait in it.
    /// </summary>
    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 4, CustomRoomProperties = RoomProperties() });
    }

    /// <summary>
    /// A private room whose code the friends join by.
    /// </summary>
    public void CreatePrivateRoom(int players)
    {
        joinType = SelectPlayerPopup.CreateType.FRIEND;
        string code = Random.Range(1000, 10000).ToString();
        PhotonNetwork.CreateRoom(code, new RoomOptions { MaxPlayers = (byte)players, IsVisible = false });
        WaitingPopup.Instance.Show("Room " + code + "\nWaiting for other player...");
    }

    public void JoinPrivateRoom(string code)
    {
        joinType = SelectPlayerPopup.CreateType.FRIEND;
        PhotonNetwork.JoinRoom(code);
    }

    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        GameManager.Instance.Quit();
        AlertManager.Instance.Show("Room not found!", 1f);
    }

    /// <summary>
    /// The room is full: the game starts with its players.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers)
        {
            GameManager.numberPlayer = PhotonNetwork.room.PlayerCount;
            GameManager.Instance.ServerReady();
        }
    }

    /// <summary>
    /// A move plays on its sender's seat; PASS_EVENT passes the turn.
    /// </summary>
    private void OnEvent(byte eventCode, object content, int senderId)
    {
        if (eventCode == GameManager.MOVE_EVENT)
        {
            int[] move = (int[])content;
            foreach (Player player in GameManager.Instance.players)
            {
                if (player.userID == senderId)
                {
                    player.OtherUseCard(move[0], move[1]);
                    break;
                }
            }
        }
        else if (eventCode == PASS_EVENT)
        {
            GameManager.Instance.NextPlayer();
        }
    }

    public void FriendAdded(string name)
    {
        EventsPopup.Instance.AddEvent(name + " is now your friend.");
    }

    /// <summary>
    /// Gives the game server your current name.
    /// </summary>
    public void ResetAvatarName()
    {
        PhotonNetwork.playerName = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + GetUniqueID());
    }
}
