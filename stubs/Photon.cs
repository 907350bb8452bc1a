// Stand-in for the game server (Photon), which is not rebuilt: rooms can be created and left, but no
// other player ever joins, so a room here stays waiting and an event raised reaches nobody. The
// callbacks are sent by name to the scene's scripts, as the server's client library does.
using System.Collections;
using UnityEngine;

public class PhotonPlayer
{
    public int ID = 1;
    public bool IsLocal = true;
    public string NickName;
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
}

public class Room
{
    public string Name;
    public int PlayerCount = 1;
    public byte MaxPlayers;
}

public class RaiseEventOptions { }

public delegate void EventCallback(byte eventCode, object content, int senderId);

public static class PhotonNetwork
{
    public static PhotonPlayer player = new PhotonPlayer();
    public static Room room;
    public static EventCallback OnEventCall;

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    /// <summary>No other player hosts a room here, so there is never one to join.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        Engine.SendToAll("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        Engine.SendToAll("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist" });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions)
    {
        room = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers };
        Engine.SendToAll("OnCreatedRoom");
        Engine.SendToAll("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom()
    {
        room = null;
        return true;
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        Debug.Log("Photon event " + eventCode + " raised to room " + (room == null ? "(none)" : room.Name));
        return room != null;
    }
}
