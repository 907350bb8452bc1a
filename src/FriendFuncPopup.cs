/*
 * Small popup for one player. Show stores the player's id and name for the Add and View handlers
 * and hides the add button when the id is already a friend. Both handlers act through
 * FriendsManager and then close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Add or view a friend
/// </summary>
public class FriendFuncPopup : Singleton<FriendFuncPopup>
{
    public Button addButton;
    public Button viewButton;

    private string fID = string.Empty;
    private string fName = string.Empty;

    GameObject firstChild;

    // Use this for initialization
    void Start()
    {
        // Start does not deactivate the panel, so whether it is visible at first depends on the
        // scene.
        firstChild = transform.GetChild(0).gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (firstChild.activeInHierarchy == true)
        {
            if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Hide();
            }
        }
    }

    public void Show(string fid, string fname)
    {
        firstChild.SetActive(true);

        fID = fid;
        fName = fname;

        // Removing before adding keeps each handler registered once, however often Show is called.
        addButton.onClick.RemoveListener(Add);
        viewButton.onClick.RemoveListener(View);
        addButton.onClick.AddListener(Add);
        viewButton.onClick.AddListener(View);

        if (FriendsManager.Instance.IsFriend(fid) == true)
        {
            addButton.gameObject.SetActive(false);
        }
        else
        {
            addButton.gameObject.SetActive(true);
        }
    }

    void Add()
    {
        FriendsManager.Instance.AddFriend(fID, fName);
        OnlineController.Instance.FriendAdded(fName);
        Hide();
    }

    void View()
    {
        FriendsManager.Instance.ViewFriendProfile(fID);
        Hide();
    }

    public void Hide()
    {
        // Unlike the other popups, hiding here neither animates nor returns to the home screen.
        firstChild.SetActive(false);
    }
}
