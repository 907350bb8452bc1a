/*
 * Keeps the friends list in PlayerPrefs as FRIENDS_COUNT plus slots FRIENDS_ID{i} and
 * FRIENDS_NAME{i} for each i below the count, and shows it as rows under friendList. AddFriend
 * appends a slot, the RemoveFriend overloads fill the freed slot with the last one, and Show
 * rebuilds the rows from the slots when bRefresh is set. The ViewFriendProfile overloads open
 * profilePanel and fill it from a user record fetched through RankPopup. Hide closes both the list
 * and the profile and returns to the home screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsManager : Singleton<FriendsManager>
{
    public Transform friendList;
    public GameObject profilePanel;
    public GameObject friendItemPref;

    public Text gamewonText;
    public Text achieText;
    public Text starText;
    public Text totaltimeText;
    public Text statusText;
    public GameObject errorText;

    GameObject firstChild;

    /// <summary>
    /// The list is rebuilt on Show only after AddFriend or a removal sets this flag.
    /// </summary>
    bool bRefresh = true;

    // Use this for initialization
    void Start()
    {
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

    public void Show()
    {
        firstChild.SetActive(true);

        // Existing rows are relabelled in place and only missing rows are created, so each row
        // keeps the listeners it was given when it was created.
        if (bRefresh == true)
        {
            int fcount = PlayerPrefs.GetInt("FRIENDS_COUNT", 0);

            for (int i = 0; i < fcount; i++)
            {
                string fid = PlayerPrefs.GetString("FRIENDS_ID" + i, string.Empty);
                string fname = PlayerPrefs.GetString("FRIENDS_NAME" + i, string.Empty);

                if (i < friendList.childCount)
                {
                    Transform child = friendList.GetChild(i);
                    child.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                    child.Find("FriendButton").GetComponentInChildren<Text>().text = fname;
                }
                else
                {
                    GameObject child = Instantiate<GameObject>(friendItemPref);
                    child.transform.SetParent(friendList, false);

                    child.transform.Find("Number").GetComponent<Text>().text = (i + 1).ToString();
                    child.transform.Find("FriendButton").GetComponentInChildren<Text>().text = fname;
                    // The handlers read the row's sibling index at click time rather than
                    // capturing i, so after a removal reorders the slots the row still maps to the
                    // slot it now shows.
                    child.transform.Find("FriendButton").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        int index = child.transform.GetSiblingIndex();
                        ViewFriendProfile(index);
                        HomeManager.Instance.PlayButtonSound();
                    });
                    child.transform.Find("RemoveButton").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        int index = child.transform.GetSiblingIndex();
                        RemoveFriend(index);
                        HomeManager.Instance.PlayButtonSound();
                    });
                }
            }

            // Destroy takes effect at the end of the frame, so childCount does not shrink while
            // this loop runs and every row from fcount onward is removed.
            for (int i = fcount; i < friendList.childCount; i++)
            {
                Destroy(friendList.GetChild(i).gameObject);
            }

            bRefresh = false;
        }
    }

    public void Hide()
    {
        firstChild.SetActive(false);
        HomeManager.Instance.Show();
        // The profile panel is closed too, so it is not left open the next time the list is shown.
        CloseFriendProfile();
    }

    public void ViewFriendProfile(int index)
    {
        int fcount = PlayerPrefs.GetInt("FRIENDS_COUNT", 0);

        // An index at or past the saved count does nothing; the id overload below makes no such
        // check.
        if (index < fcount)
        {
            string fid = PlayerPrefs.GetString("FRIENDS_ID" + index, string.Empty);
            profilePanel.SetActive(true);
            // The fields are reset before the fetch so stats from an earlier profile are not shown
            // while waiting or after an error.
            achieText.text = string.Empty;
            gamewonText.text = "0";
            starText.text = "0";
            totaltimeText.text = "0";
            errorText.SetActive(false);
            RankPopup.Instance.getUserData(fid, (User user) =>
                {
                    // A null user shows the error text and leaves the reset values in place.
                    if (user == null)
                    {
                        errorText.SetActive(true);
                        return;
                    }
                    // An achie value outside 1 to 5 leaves the achievement text empty.
                    if (user.achie == 1)
                        achieText.text = "Wood";
                    else if (user.achie == 2)
                        achieText.text = "Bronze";
                    else if (user.achie == 3)
                        achieText.text = "Silver";
                    else if (user.achie == 4)
                        achieText.text = "Gold";
                    else if (user.achie == 5)
                        achieText.text = "Crown";

                    gamewonText.text = user.gamewon.ToString();
                    starText.text = user.star.ToString();

                    System.TimeSpan t = System.TimeSpan.FromSeconds(user.gametime);
                    string totalStr = string.Empty;
                    // Days are split into 365-day years, then 30-day months, then leftover days,
                    // and any part that is zero is left out; hours and minutes always show and
                    // seconds are dropped. Example: 40,000,000 seconds is 462 days, 23 hours and 6
                    // minutes, giving 1 years 3 months 7 days 23 hours 6 minutes.
                    if (t.Days / 365 > 0)
                    {
                        totalStr += (t.Days / 365) + " years ";
                    }
                    if ((t.Days - t.Days / 365 * 365) / 30 > 0)
                    {
                        totalStr += (t.Days - t.Days / 365 * 365) / 30 + " months ";
                    }
                    if (t.Days - (t.Days / 365 * 365) - ((t.Days - t.Days / 365 * 365) / 30 * 30) > 0)
                    {
                        totalStr += (t.Days - (t.Days / 365 * 365) - ((t.Days - t.Days / 365 * 365) / 30 * 30)) + " days ";
                    }
                    totalStr += t.Hours + " hours ";
                    totalStr += t.Minutes + " minutes";
                    totaltimeText.text = totalStr;

                    statusText.text = user.online == 1 ? "Online" : "Offline";
                });
        }
    }
    public void ViewFriendProfile(string id)
    {
        profilePanel.SetActive(true);
        achieText.text = string.Empty;
        gamewonText.text = "0";
        starText.text = "0";
        totaltimeText.text = "0";
        errorText.SetActive(false);
        // This uses the same reset, fetch and formatting as the index overload, but looks up by id
        // and does not check that the id is a saved friend.
        RankPopup.Instance.getUserData(id, (User user) =>
             {
                 if (user == null)
                 {
                     errorText.SetActive(true);
                     return;
                 }
                 if (user.achie == 1)
                     achieText.text = "Wood";
                 else if (user.achie == 2)
                     achieText.text = "Bronze";
                 else if (user.achie == 3)
                     achieText.text = "Silver";
                 else if (user.achie == 4)
                     achieText.text = "Gold";
                 else if (user.achie == 5)
                     achieText.text = "Crown";

                 gamewonText.text = user.gamewon.ToString();
                 starText.text = user.star.ToString();

                 System.TimeSpan t = System.TimeSpan.FromSeconds(user.gametime);
                 string totalStr = string.Empty;
                 if (t.Days / 365 > 0)
                 {
                     totalStr += (t.Days / 365) + " years ";
                 }
                 if ((t.Days - t.Days / 365 * 365) / 30 > 0)
                 {
                     totalStr += (t.Days - t.Days / 365 * 365) / 30 + " months ";
                 }
                 if (t.Days - (t.Days / 365 * 365) - ((t.Days - t.Days / 365 * 365) / 30 * 30) > 0)
                 {
                     totalStr += (t.Days - (t.Days / 365 * 365) - ((t.Days - t.Days / 365 * 365) / 30 * 30)) + " days ";
                 }
                 totalStr += t.Hours + " hours ";
                 totalStr += t.Minutes + " minutes";
                         totaltimeText.text = totalStr;

                 statusText.text = user.online == 1 ? "Online" : "Offline";
             });

    }

    public void RemoveFriend(string id)
    {
        int fcount = PlayerPrefs.GetInt("FRIENDS_COUNT", 0);

        // Only the first slot with this id is removed, as the loop breaks after it.
        for (int i = 0; i < fcount; i++)
        {
            string fid = PlayerPrefs.GetString("FRIENDS_ID" + i, string.Empty);
            string fname = PlayerPrefs.GetString("FRIENDS_NAME" + i, string.Empty);
            if (fid == id)
            {
                fcount--;
                PlayerPrefs.SetInt("FRIENDS_COUNT", fcount);
                // The last slot moves into slot i and its keys are deleted, so the slots stay
                // contiguous. Example: with A, B and C saved, removing B leaves A and C with a
                // count of 2.
                PlayerPrefs.SetString("FRIENDS_ID" + i, PlayerPrefs.GetString("FRIENDS_ID" + fcount, string.Empty));
                PlayerPrefs.SetString("FRIENDS_NAME" + i, PlayerPrefs.GetString("FRIENDS_NAME" + fcount, string.Empty));
                PlayerPrefs.DeleteKey("FRIENDS_ID" + fcount);
                PlayerPrefs.DeleteKey("FRIENDS_NAME" + fcount);

                // The rows are relabelled to match the slots, and the extra last row dropped.
                bRefresh = true;
                Show();
                break;
            }
        }
    }
    /// <summary>
    /// Used by the row buttons. The index is a slot number, which matches the row's sibling index
    /// because Show lays the rows out in slot order. When the index is the last slot, that slot is
    /// copied onto itself and then deleted.
    /// </summary>
    public void RemoveFriend(int index)
    {
        int fcount = PlayerPrefs.GetInt("FRIENDS_COUNT", 0);

        fcount--;
        PlayerPrefs.SetInt("FRIENDS_COUNT", fcount);
        PlayerPrefs.SetString("FRIENDS_ID" + index, PlayerPrefs.GetString("FRIENDS_ID" + fcount, string.Empty));
        PlayerPrefs.SetString("FRIENDS_NAME" + index, PlayerPrefs.GetString("FRIENDS_NAME" + fcount, string.Empty));
        PlayerPrefs.DeleteKey("FRIENDS_ID" + fcount);
        PlayerPrefs.DeleteKey("FRIENDS_NAME" + fcount);

        bRefresh = true;
        // Show both rebuilds the rows and makes the list panel active.
        Show();
    }
    public void CloseFriendProfile()
    {
        profilePanel.SetActive(false);
    }
    public void AddFriend(string fid, string fname)
    {
        // The new friend goes into the slot numbered by the current count, and the count is raised
        // after. AddFriend does not check for duplicates; FriendFuncPopup hides its add button for
        // existing friends instead.
        int fcount = PlayerPrefs.GetInt("FRIENDS_COUNT", 0);
        PlayerPrefs.SetString("FRIENDS_ID" + fcount, fid);
        PlayerPrefs.SetString("FRIENDS_NAME" + fcount, fname);
        fcount++;
        PlayerPrefs.SetInt("FRIENDS_COUNT", fcount);

        // The rows are not rebuilt until the next Show.
        bRefresh = true;
    }

    public bool IsFriend(string id)
    {
        // This scans slots 0 to count minus 1 in order, so with no saved friends it returns false.
        int fcount = PlayerPrefs.GetInt("FRIENDS_COUNT", 0);

        for (int i = 0; i < fcount; i++)
        {
            string fid = PlayerPrefs.GetString("FRIENDS_ID" + i, string.Empty);
            if (fid == id)
            {
                return true;
            }
        }
        return false;
    }
}
