/*
 * Keeps the player's record in a Firebase Realtime Database in step with local PlayerPrefs and
 * shows two top-50 leaderboards, by coins and by wins. Start sets the database URL, takes the root
 * reference and then runs two coroutines. CheckReward grants a monthly rank reward. GetMyData
 * loads the player's record into PlayerPrefs, or creates the record when it is missing.
 * PlayerPrefs is the shared state: the write methods and UpdateUser read it and push it to /users,
 * /coins and /wins in multi-path updates. A user is linked to their leaderboard entries by push
 * keys, which are stored both in PlayerPrefs and in the user record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using Firebase.Unity.Editor;
using Firebase.Database;
using System;

/// <summary>
/// Singleton component whose first child is the popup panel; that panel's own first child is the
/// board the show and hide effects scale.
/// </summary>
public class RankPopup : Singleton<RankPopup> {

	public Button coinButton;
	public Button winButton;

	public Transform coinList;
	public Transform winList;
	/// <summary>
	/// Row prefab with a Button and Text children in the order rank, name, score, uid; the fill
	/// loops and the tap handlers depend on that child order.
	/// </summary>
	public GameObject rankItemPref;
	/// <summary>
	/// Spinner shown while a leaderboard loads into an empty list; Update turns it while the panel
	/// is open.
	/// </summary>
	public Transform waitingImage;

	/// <summary>
	/// Set only in Start, so UpdateUser returns without writing when it is called before Start has
	/// run.
	/// </summary>
	DatabaseReference mDatabaseRef;

	/// <summary>
	/// The popup panel; its activeInHierarchy is the "popup is open" test in Update.
	/// </summary>
	GameObject firstChild;
	/// <summary>
	/// Phase the show effect last reached; HideEffect starts from it, so hiding during a show
	/// shrinks from the current scale. It starts at 1 for a Hide that comes before any Show.
	/// </summary>
	float fLastTimer = 1f;
	Coroutine effect;

	/// <summary>
	/// Replaced by the loaded record in GetMyData or filled by NewUser; GetWinRank and GetCoinRank
	/// start their queries from its gamewon and coin.
	/// </summary>
	User myUser = new User ();

	// Use this for initialization
	void Start () {
		// The panel starts hidden, so the popup stays closed until Show.
		firstChild = transform.GetChild (0).gameObject;
        firstChild.SetActive (false);

		// The URL is set before RootReference is read, so the reference comes from the instance
		// configured here.
		FirebaseEditorExtensions.SetEditorDatabaseUrl (FirebaseApp.DefaultInstance, ResourcesManager.Instance.databaseUrl);
		mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        
        // Both coroutines use mDatabaseRef, so they have to start after the line above has set it.
        StartCoroutine (CheckReward ());
        StartCoroutine (GetMyData());
	}
	
	// Update is called once per frame
	void Update () {
		if (firstChild.activeInHierarchy) {
			// The Escape key closes the popup only on Android.
			if (Input.GetKeyUp (KeyCode.Escape))
			if (Application.platform == RuntimePlatform.Android)
				Hide ();

			// Turns 5 degrees clockwise per frame, so the spin speed follows the frame rate.
			waitingImage.Rotate (new Vector3 (0f, 0f, -5f));
		}
	}

    private void OnDestroy()
    {
        // Pushes the current PlayerPrefs values with online 0, which marks the player offline;
        // quitting can also run OnDestroy, writing the same values twice.
        UpdateUser(0);
    }

    private void OnApplicationQuit()
    {
        UpdateUser(0);
    }

    IEnumerator GetMyData()
    {
        // Waiting one frame lets this frame's other Start calls run before the UID is read.
        yield return null;
        string userId = PlayerPrefs.GetString(GameManager.UID, string.Empty);
        // A loaded user is copied into PlayerPrefs. A null (missing or unreadable record) creates
        // a new record. A failed read does nothing.
        getUserData(userId, (User user) =>
        {
            if(user != null)
            {
                PlayerPrefs.SetInt(GameManager.COIN, user.coin);
                PlayerPrefs.SetInt(GameManager.GAMEWON, user.gamewon);
                PlayerPrefs.SetFloat(GameManager.GAMETIMETOTAL, user.gametime);
                // Empty keys are not copied, so a key already in PlayerPrefs is kept when the
                // server record has none.
                if(user.coinKey.Length > 0)
                {
                    PlayerPrefs.SetString(GameManager.COINKEY, user.coinKey);
                }
                if (user.winKey.Length > 0)
                {
                    PlayerPrefs.SetString(GameManager.WINKEY, user.winKey);
                }

                myUser = user;

                // Score Achievement
                int nCurAchie = 1;
                // The level is 1 plus the number of leading thresholds reached after the first,
                // and the loop stops at the first miss, so the thresholds are expected in
                // ascending order. With thresholds {10, 50, 100} and 60 wins: i=0 gives 1, i=1
                // gives 2, i=2 breaks, so the level is 2. Fewer than 10 wins leaves 1.
                for (int i = 0; i < ResourcesManager.Instance.achievementLevelValues.Length; i++)
                {
                    if (user.gamewon >= ResourcesManager.Instance.achievementLevelValues[i])
                        nCurAchie = i + 1;
                    else
                        break;
                }
                PlayerPrefs.SetInt(GameManager.GAMEACHIE, nCurAchie);

                // Score Star
                int nCurStar = 1;
                // Same rule as the achievement level, applied to coins against the star
                // thresholds.
                for (int i = 0; i < ResourcesManager.Instance.starLevelValues.Length; i++)
                {
                    if (user.coin >= ResourcesManager.Instance.starLevelValues[i])
                        nCurStar = i + 1;
                    else
                        break;
                }
                PlayerPrefs.SetInt(GameManager.GAMESTAR, nCurStar);
                // end

                StartCoroutine(HomeManager.Instance.Counting());

                // Falls back to "Guest-" plus a unique ID when no name is stored.
                string name = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
                // One multi-path update marks the user online and copies the local name onto any
                // linked leaderboard entries.
                Dictionary<string, object> userUpdates = new Dictionary<string, object>();
                userUpdates["/users/" + userId + "/online"] = 1;
                if (user.coinKey.Length > 0)
                	userUpdates["/coins/" + user.coinKey + "/username"] = name;
                if (user.winKey.Length > 0)
                    userUpdates["/wins/" + user.winKey + "/username"] = name;
                mDatabaseRef.UpdateChildrenAsync(userUpdates);
            }
            else
            {
                // Writes a fresh record from PlayerPrefs with online 1 and empty entry keys.
                NewUser(1);
            }
        }, () => { }); // A failed read leaves the stored user as it is.
    }

	public void Show() {
        // Any running show or hide is stopped first, so two effects never drive the board scale at
        // once; the popup always opens on the coin tab.
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(ShowEffect());
        ShowCoinRank();
    }

	public void Hide() {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(HideEffect());
        // The home screen is shown right away, while the hide animation is still running.
        HomeManager.Instance.Show();
	}

	public void ShowCoinRank() {
        // The spinner appears only for an empty list, so a refresh keeps the old rows visible
        // while loading.
        if(coinList.childCount == 0)
            waitingImage.gameObject.SetActive (true);
        // Ordering by coin and taking the last 50 returns the 50 highest entries in ascending
        // order.
        mDatabaseRef.Child("coins").OrderByChild("coin").LimitToLast(50).GetValueAsync().ContinueWith(task => {
            waitingImage.gameObject.SetActive (false);
            if (task.IsFaulted) {
                AlertManager.Instance.Show("Failed to get data!!", 1f);
            }
            else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                int idx = 1;

                List<DataSnapshot> snapshotList = new List<DataSnapshot>();
                foreach(DataSnapshot child in snapshot.Children)
                {
                    // Inserting at the front reverses the order to descending, so rank 1 is the
                    // highest. Children with coins 10, 30, 50 become 50, 30, 10.
                    snapshotList.Insert(0, child);
                }

                // keyList acts as a set of uids, and its values are not read. Only the first,
                // highest-ranked entry per uid is shown. Later duplicates and entries without a
                // uid are queued in removeKeyList for deletion.
                Dictionary<string, int> keyList = new Dictionary<string, int>();
                List<string> removeKeyList = new List<string>();
                foreach (DataSnapshot child in snapshotList)
                {
                    string name = child.Child("username").Value.ToString();
                    string uid = string.Empty;
                    if (child.Child("uid").Value != null)
                        uid = child.Child("uid").Value.ToString();
                    else
                    {
                        removeKeyList.Add(child.Key);
                        continue;
                    }

                    if(keyList.ContainsKey(uid))
                    {
                        removeKeyList.Add(child.Key);
                        continue;
                    }
                    keyList.Add(uid, 1);

                    int coin = int.Parse (child.Child ("coin").Value.ToString());
                    
                    Transform item = null;
                    // Existing rows are reused by position; a row is instantiated only when the
                    // list has fewer rows than the current rank.
                    if (idx <= coinList.childCount) {
                        item = coinList.GetChild (idx - 1);
                    } else {
                        GameObject go = Instantiate (rankItemPref);
                        // Passing false keeps the prefab's local layout instead of its world
                        // position.
                        go.transform.SetParent (coinList, false);
                        item = go.transform;
                        // The row's player is read at tap time, as the row may be relabelled.
                        go.GetComponent<Button> ().onClick.AddListener (delegate () {
                            FriendFuncPopup.Instance.Show (go.transform.GetChild (3).GetComponent<Text> ().text, go.transform.GetChild (1).GetComponent<Text> ().text);
                        });
                    }

                    // Children 0 to 3 receive rank, name, score and uid, matching the order the
                    // tap handler reads.
                    item.GetChild (0).GetComponent<Text> ().text = idx.ToString ();
                    item.GetChild (1).GetComponent<Text> ().text = name;
                    item.GetChild (2).GetComponent<Text> ().text = coin.ToString ();
                    item.GetChild (3).GetComponent<Text> ().text = uid;

                    idx++;
                }

                // idx - 1 rows were filled, and any rows left from a longer earlier result are
                // destroyed. With 5 rows filled and 8 present, idx is 6 and children 5, 6 and 7
                // go. Destroy takes effect at the end of the frame, so the indices do not shift
                // during the loop.
                for(int i = idx - 1; i<coinList.childCount; i++)
                    Destroy(coinList.GetChild (i).gameObject);

                // Skipped entries are deleted from the database, so they do not appear in later
                // fetches.
                foreach (string key in removeKeyList)
                {
                    mDatabaseRef.Child("coins").Child(key).RemoveValueAsync();
                }
            }
        });

		// These tab changes run at once, before the query returns. The active tab's button is
		// disabled, and each list's scroll view is toggled through its grandparent.
		coinButton.interactable = false;
		winButton.interactable = true;
		coinList.parent.parent.gameObject.SetActive (true);
		winList.parent.parent.gameObject.SetActive (false);
	}

	public void ShowWinnerRank() {
        if(winList.childCount == 0)
            waitingImage.gameObject.SetActive (true);
        // Same fill as ShowCoinRank, against /wins ordered by win.
        mDatabaseRef.Child("wins").OrderByChild("win").LimitToLast(50).GetValueAsync().ContinueWith(task => {
            waitingImage.gameObject.SetActive (false);
            if (task.IsFaulted) {
                AlertManager.Instance.Show("Failed to get data!!", 1f);
            }
            else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                int idx = 1;

                List<DataSnapshot> snapshotList = new List<DataSnapshot>();
                foreach(DataSnapshot child in snapshot.Children)
                {
                    snapshotList.Insert(0, child);
                }

                Dictionary<string, int> keyList = new Dictionary<string, int>();
                List<string> removeKeyList = new List<string>();
                foreach (DataSnapshot child in snapshotList)
                {
                    string name = child.Child("username").Value.ToString();
                    string uid = string.Empty;
                    if (child.Child("uid").Value != null)
                        uid = child.Child("uid").Value.ToString();
                    else
                    {
                        removeKeyList.Add(child.Key);
                        continue;
                    }

                    if(keyList.ContainsKey(uid))
                    {
                        removeKeyList.Add(child.Key);
                        continue;
                    }
                    keyList.Add(uid, 1);

                    int win = int.Parse (child.Child ("win").Value.ToString());
                    
                    Transform item = null;
                    if (idx <= winList.childCount) {
                        item = winList.GetChild (idx - 1);
                    } else {
                        GameObject go = Instantiate (rankItemPref);
                        go.transform.SetParent (winList, false);
                        item = go.transform;
                        // The row's player is read at tap time, as the row may be relabelled.
                        go.GetComponent<Button> ().onClick.AddListener (delegate () {
                            FriendFuncPopup.Instance.Show (go.transform.GetChild (3).GetComponent<Text> ().text, go.transform.GetChild (1).GetComponent<Text> ().text);
                        });
                    }

                    item.GetChild (0).GetComponent<Text> ().text = idx.ToString ();
                    item.GetChild (1).GetComponent<Text> ().text = name;
                    item.GetChild (2).GetComponent<Text> ().text = win.ToString ();
                    item.GetChild (3).GetComponent<Text> ().text = uid;

                    idx++;
                }

                for(int i = idx - 1; i<winList.childCount; i++)
                    Destroy(winList.GetChild (i).gameObject);

                foreach (string key in removeKeyList)
                {
                    mDatabaseRef.Child("wins").Child(key).RemoveValueAsync();
                }
            }
        });

		// Mirrors the coin tab: the win tab's button is disabled and its scroll view shown.
		coinButton.interactable = true;
		winButton.interactable = false;
		coinList.parent.parent.gameObject.SetActive (false);
		winList.parent.parent.gameObject.SetActive (true);
	}


	#region effect

	/// <summary>
	/// Scale is sin(t) × 1.18, with t rising 7 per second of deltaTime until it reaches 2.2, which
	/// takes about 0.31 s. The board overshoots to 1.18 near t = 1.57 and settles near 0.95, since
	/// sin(2.2) × 1.18 ≈ 0.95.
	/// </summary>
	IEnumerator ShowEffect() {
		firstChild.SetActive (true);

		Transform board = firstChild.transform.GetChild(0);

		float fTimer = 0f;
		while (fTimer < 2.2f) {
			float s = Mathf.Sin(fTimer) * 1.18f;

			board.localScale = new Vector2 (s, s);

			// Recorded every step, so a Hide during the show starts from the phase actually
			// reached.
			fLastTimer = fTimer;

			fTimer += Time.deltaTime * 7;
			yield return new WaitForFixedUpdate ();
		}
	}

	/// <summary>
	/// Runs the sine back from fLastTimer to 0 at 9 per second. From 2.2 this takes about 0.24 s
	/// and passes back through the 1.18 peak before shrinking. The panel is deactivated only at the
	/// end.
	/// </summary>
	IEnumerator HideEffect() {
		Transform board = firstChild.transform.GetChild(0);

		float fTimer = fLastTimer;
		while (fTimer > 0f) {
			float s = Mathf.Sin(fTimer) * 1.18f;

			board.localScale = new Vector2 (s, s);

			fTimer -= Time.deltaTime * 9;
			yield return new WaitForFixedUpdate ();
		}

		firstChild.SetActive (false);
	}
	#endregion

    IEnumerator CheckReward()
    {
        NetworkTime time = new NetworkTime();
        // When the network time has no value, the check ends without touching the stored month.
        yield return time;

        bool reward = false;
        if (!time.Time.HasValue)
            yield break;

        // The reward is checked once per calendar month. On the last day (tomorrow is in another
        // month), a stored month other than this month, including the -1 default, grants it. On
        // other days the default is this month, so a fresh install gets nothing, but a stored
        // earlier month or a reset -1 does. For example, stored 1 on 10 February gives 1 ≠ 2, so 2
        // is stored and the reward runs.
        int thisMonth = time.Time.Value.Month;
        int tomorrowMonth = time.Time.Value.AddDays(1).Date.Month;
        if (thisMonth != tomorrowMonth)
        {
            if (PlayerPrefs.GetInt(GameManager.LASTREWARDMONTH, -1) != thisMonth)
            {
                PlayerPrefs.SetInt(GameManager.LASTREWARDMONTH, thisMonth);
                reward = true;
            } 
        }
        else
        {
            if (PlayerPrefs.GetInt(GameManager.LASTREWARDMONTH, thisMonth) != thisMonth)
            {
                PlayerPrefs.SetInt(GameManager.LASTREWARDMONTH, thisMonth);
                reward = true;
            }
        }

        if (reward)
        {
            string userId = PlayerPrefs.GetString(GameManager.UID, string.Empty);

            // The coin and win lookups run in parallel. Either one failing resets the stored month
            // to -1, so the check repeats at the next start.
            mDatabaseRef.Child("coins").OrderByChild("coin").LimitToLast(10).GetValueAsync().ContinueWith(task => {
                if (task.IsFaulted) {
                    PlayerPrefs.SetInt(GameManager.LASTREWARDMONTH, -1); // the reward is checked again at the next start
                } else if (task.IsCompleted) {
                    DataSnapshot snapshot = task.Result;
                    // idx counts only entries that have a uid, in descending order. If the
                    // player's entry is the third with a uid, the popup is shown with place 3.
                    int idx = 1;

                    List<DataSnapshot> snapshotList = new List<DataSnapshot>();
                    foreach(DataSnapshot child in snapshot.Children)
                    {
                        snapshotList.Insert(0, child);
                    }

                    foreach (DataSnapshot child in snapshotList)
                    {
                        if (child.Child("uid").Value == null)
                            continue;
                        string name = child.Child("username").Value.ToString();
                        string uid = child.Child("uid").Value.ToString();
                        int coin = int.Parse (child.Child ("coin").Value.ToString());

                        if (uid == userId)
                        {
                            RewardPopup.Instance.Show(true, idx);
                            break;
                        }

                        idx++;
                    }
                }
            });


            // Same lookup for the win leaderboard, reported with false instead of true.
            mDatabaseRef.Child("wins").OrderByChild("win").LimitToLast(10).GetValueAsync().ContinueWith(task => {
                if (task.IsFaulted) {
                    PlayerPrefs.SetInt(GameManager.LASTREWARDMONTH, -1);
                } else if (task.IsCompleted) {
                    DataSnapshot snapshot = task.Result;
                    int idx = 1;

                    List<DataSnapshot> snapshotList = new List<DataSnapshot>();
                    foreach(DataSnapshot child in snapshot.Children)
                    {
                        snapshotList.Insert(0, child);
                    }

                    foreach (DataSnapshot child in snapshotList)
                    {
                        if (child.Child("uid").Value == null)
                            continue;
                        string name = child.Child("username").Value.ToString();
                        string uid = child.Child("uid").Value.ToString();
                        int win = int.Parse (child.Child ("win").Value.ToString());

                        if (uid == userId)
                        {
                            RewardPopup.Instance.Show(false, idx);
                            break;
                        }

                        idx++;
                    }
                }
            });
        }
    }

    #region User
    /// <summary>
    /// Builds the record from PlayerPrefs, with defaults for missing values and empty entry keys.
    /// It overwrites the whole /users node for this UID with the JSON of myUser's public fields.
    /// The write's outcome is not acted on.
    /// </summary>
    public void NewUser(int online)
    {
        myUser.uid = PlayerPrefs.GetString(GameManager.UID, string.Empty);
        myUser.username = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
        myUser.achie = PlayerPrefs.GetInt(GameManager.GAMEACHIE, 1);
        myUser.star = PlayerPrefs.GetInt(GameManager.GAMESTAR, 1);
        myUser.coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
        myUser.gamewon = PlayerPrefs.GetInt(GameManager.GAMEWON, 0);
        myUser.gametime = PlayerPrefs.GetFloat(GameManager.GAMETIMETOTAL, 0.0f);
        myUser.avatar = PlayerPrefs.GetInt(GameManager.AVATAR, 0);
        myUser.fbid = PlayerPrefs.GetString(GameManager.PLAYERFBID, string.Empty);
        myUser.online = online;
        myUser.coinKey = string.Empty;
        myUser.winKey = string.Empty;

        string json = JsonUtility.ToJson (myUser);
        mDatabaseRef.Child("users").Child(myUser.uid).SetRawJsonValueAsync(json).ContinueWith(task => {
            if (task.IsFaulted) {
            } else if (task.IsCompleted) {

            }
        });
    }

    /// <summary>
    /// A single multi-path update from PlayerPrefs. The linked coin entry gets both coin and
    /// username, the win entry only username, and each only when its key is stored.
    /// </summary>
    public void UpdateUser(int online) {
        if (mDatabaseRef == null)
            return;

        string userId = PlayerPrefs.GetString (GameManager.UID, string.Empty);

        Dictionary<string, object> userUpdates = new Dictionary<string, object>();
        userUpdates["/users/" + userId + "/username"] = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID()); 
        userUpdates["/users/" + userId + "/achie"] = PlayerPrefs.GetInt(GameManager.GAMEACHIE, 1);
        userUpdates["/users/" + userId + "/star"] = PlayerPrefs.GetInt(GameManager.GAMESTAR, 1);
        userUpdates["/users/" + userId + "/coin"] = PlayerPrefs.GetInt(GameManager.COIN, 0);
        userUpdates["/users/" + userId + "/gamewon"] = PlayerPrefs.GetInt(GameManager.GAMEWON, 0);
        userUpdates["/users/" + userId + "/gametime"] = PlayerPrefs.GetFloat(GameManager.GAMETIMETOTAL, 0.0f);
        userUpdates["/users/" + userId + "/avatar"] = PlayerPrefs.GetInt(GameManager.AVATAR, 0);
        userUpdates["/users/" + userId + "/fbid"] = PlayerPrefs.GetString(GameManager.PLAYERFBID, string.Empty);
        userUpdates["/users/" + userId + "/online"] = online;

        if (PlayerPrefs.GetString(GameManager.COINKEY, string.Empty).Length > 0)
        {
            userUpdates["/coins/" + PlayerPrefs.GetString(GameManager.COINKEY, string.Empty) + "/coin"] = PlayerPrefs.GetInt(GameManager.COIN, 0);
            userUpdates["/coins/" + PlayerPrefs.GetString(GameManager.COINKEY, string.Empty) + "/username"] = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
        }
        if (PlayerPrefs.GetString(GameManager.WINKEY, string.Empty).Length > 0)
        {
            userUpdates["/wins/" + PlayerPrefs.GetString(GameManager.WINKEY, string.Empty) + "/username"] = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
        }
        mDatabaseRef.UpdateChildrenAsync(userUpdates);
    }

    /// <summary>
    /// Callback gets null for a missing or unreadable user; a failed read goes to Failed where one
    /// is given.
    /// </summary>
    public void getUserData(string userId, Action<User> Callback, Action Failed = null)
    {
        mDatabaseRef.Child("users").Child(userId).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                if (Failed != null)
                    Failed();
                else
                    Callback(null);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                // A record that does not exist is reported as null.
                if (snapshot.Exists == true)
                {
                    // A missing field leaves Value null, so ToString throws; a malformed number
                    // makes Parse throw. Either is caught and reported as null, so a record
                    // lacking any of these twelve fields counts as unreadable.
                    try
                    {
                        User user = new User();

                        user.uid = snapshot.Child("uid").Value.ToString();
                        user.username = snapshot.Child("username").Value.ToString();
                        user.achie = int.Parse(snapshot.Child("achie").Value.ToString());
                        user.star = int.Parse(snapshot.Child("star").Value.ToString());
                        user.coin = int.Parse(snapshot.Child("coin").Value.ToString());
                        user.gamewon = int.Parse(snapshot.Child("gamewon").Value.ToString());
                        user.gametime = float.Parse(snapshot.Child("gametime").Value.ToString());
                        user.avatar = int.Parse(snapshot.Child("avatar").Value.ToString());
                        user.fbid = snapshot.Child("fbid").Value.ToString();
                        user.online = int.Parse(snapshot.Child("online").Value.ToString());
                        user.coinKey = snapshot.Child("coinKey").Value.ToString();
                        user.winKey = snapshot.Child("winKey").Value.ToString();

                        Callback(user);
                    }
                    catch
                    {
                        Callback(null);
                    }
                }
                else
                    Callback(null);
            }

        });
    }

    public void WriteNewCoin(int coin)
    {
        string uid = PlayerPrefs.GetString (GameManager.UID, string.Empty);
        string name = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID()); 
        string coinKey = PlayerPrefs.GetString(GameManager.COINKEY, string.Empty);
        // The entry key is generated once by Push, which creates the key on the client, and is
        // kept in PlayerPrefs, so later writes overwrite the same entry instead of adding new
        // ones.
        if (coinKey.Length == 0)
        {
            coinKey = mDatabaseRef.Child("coins").Push().Key;
            PlayerPrefs.SetString(GameManager.COINKEY, coinKey);
        }

        LeaderboardCoinEntry entry = new LeaderboardCoinEntry(uid, name, coin);
        Dictionary<string, object> entryValues = entry.ToDictionary();

        // The entry and the user's coinKey, coin and star go in one multi-path update, so they are
        // written together.
        Dictionary<string, object> childUpdates = new Dictionary<string, object>();
        childUpdates["/coins/" + coinKey] = entryValues;
        childUpdates["/users/" + uid + "/coinKey"] = coinKey;
        childUpdates["/users/" + uid + "/coin"] = coin;
        childUpdates["/users/" + uid + "/star"] = PlayerPrefs.GetInt(GameManager.GAMESTAR, 1);

        mDatabaseRef.UpdateChildrenAsync(childUpdates);
    }

    public void WriteNewWin(int win)
    {
        string uid = PlayerPrefs.GetString (GameManager.UID, string.Empty);
        string name = PlayerPrefs.GetString (GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID ());
        string winKey = PlayerPrefs.GetString (GameManager.WINKEY, string.Empty);
        // Same one-time key scheme as WriteNewCoin, for the win entry.
        if (winKey.Length == 0)
        {
            winKey = mDatabaseRef.Child("wins").Push().Key;
            PlayerPrefs.SetString(GameManager.WINKEY, winKey);
        }

        LeaderboardWinEntry entry = new LeaderboardWinEntry(uid, name, win);
        Dictionary<string, object> entryValues = entry.ToDictionary();

        // Writes the entry together with the user's winKey, gamewon and achie.
        Dictionary<string, object> childUpdates = new Dictionary<string, object>();
        childUpdates["/wins/" + winKey] = entryValues;
        childUpdates["/users/" + uid + "/winKey"] = winKey;
        childUpdates["/users/" + uid + "/gamewon"] = win;
        childUpdates["/users/" + uid + "/achie"] = PlayerPrefs.GetInt(GameManager.GAMEACHIE, 1);

        mDatabaseRef.UpdateChildrenAsync(childUpdates);
    }

    public void WriteNewName()
    {
        string uid = PlayerPrefs.GetString (GameManager.UID, string.Empty);
        string name = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());

        // Three separate writes; the leaderboard entries are renamed only when their keys are
        // stored.
        mDatabaseRef.Child("users").Child(uid).Child("username").SetValueAsync(name);

        if (PlayerPrefs.GetString(GameManager.COINKEY, string.Empty).Length > 0)
        {
            mDatabaseRef.Child("coins").Child(PlayerPrefs.GetString(GameManager.COINKEY, string.Empty)).Child("username").SetValueAsync(name);
        }
        if (PlayerPrefs.GetString(GameManager.WINKEY, string.Empty).Length > 0)
        {
            mDatabaseRef.Child("wins").Child(PlayerPrefs.GetString(GameManager.WINKEY, string.Empty)).Child("username").SetValueAsync(name);
        }
    }

    void GetWinRank(Action<int> Callback)
    {
        // Counts win entries with win at or above the player's, ties included, so the count is the
        // player's rank. With 20 wins and entries 50, 30, 20, 5, the callback gets 3. A failed
        // query never calls the callback.
        mDatabaseRef.Child("wins").OrderByChild("win").StartAt(myUser.gamewon).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted) {
            } else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                Callback((int)snapshot.ChildrenCount);
            }
        });
    }

    void GetCoinRank(Action<int> Callback)
    {
        // Same rank count over coin entries from myUser.coin.
        mDatabaseRef.Child("coins").OrderByChild("coin").StartAt(myUser.coin).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted) {
            } else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                Callback((int)snapshot.ChildrenCount);
            }
        });
    }

    void HandleChildAdded(object sender, ChildChangedEventArgs args) {
        // When the event carries a database error, its message is logged and handling stops.
        if (args.DatabaseError != null) {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }

        Debug.Log(1);
    }

    #endregion
}
