/*
 * Lets you type a room code. Join clears the table, sets online mode, shows the waiting message
 * and asks OnlineController to join that room, while Hide goes back home.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Joins a friend's private room by its code.
/// </summary>
public class JoinPrivateRoomPopup : Singleton<JoinPrivateRoomPopup>
{
    public InputField codeInput;

    GameObject firstChild;

    void Start()
    {
        // The popup's content is its first child, hidden until Show.
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    public void Show()
    {
        codeInput.text = string.Empty;
        firstChild.SetActive(true);
    }

    public void Join()
    {
        firstChild.SetActive(false);
        GameManager.Instance.ServerPrepare();
        GameManager.gameMode = GameManager.GAMEMODE.ONLINE;
        WaitingPopup.Instance.Show("Joining room " + codeInput.text + "...");
        OnlineController.Instance.JoinPrivateRoom(codeInput.text);
    }

    public void Hide()
    {
        firstChild.SetActive(false);
        HomeManager.Instance.Show();
    }
}
