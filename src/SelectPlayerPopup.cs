using UnityEngine;

/// <summary>
/// The number of players of a room to create.
/// </summary>
public class SelectPlayerPopup : Singleton<SelectPlayerPopup>
{
    public enum CreateType
    {
        SAFE,
        STANDARD,
        HIGHROLLER,
        FRIEND,
        TOURNAMENT
    }

    GameObject firstChild;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    public void Show(CreateType type)
    {
        OnlineController.Instance.joinType = type;
        firstChild.SetActive(true);
    }

    /// <summary>
    /// A player-number button: creates the room and waits in it.
    /// </summary>
    public void Select(int players)
    {
        firstChild.SetActive(false);
        GameManager.Instance.ServerPrepare();
        GameManager.gameMode = GameManager.GAMEMODE.ONLINE;
        OnlineController.Instance.CreatePrivateRoom(players);
    }

    public void Hide()
    {
        firstChild.SetActive(false);
        HomeManager.Instance.Show();
    }
}
