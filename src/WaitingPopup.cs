using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows while the game server finds the players; hidden when a game starts. Its close button
/// quits the game (GameManager.Quit), which leaves the room and goes home.
/// </summary>
public class WaitingPopup : Singleton<WaitingPopup>
{
    public Text messageText;
    /// <summary>Shares a private room's code.</summary>
    public GameObject shareButton;

    GameObject firstChild;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    public void Show(string message)
    {
        messageText.text = message;
        shareButton.SetActive(GameManager.isFriendRoom);
        firstChild.SetActive(true);
    }

    public void Hide()
    {
        firstChild.SetActive(false);
    }

    public void Share()
    {
        ProfileManager.Instance.ShareRoomToFacebook(PhotonNetwork.room.Name);
    }
}
