/*
 * Runs the home screen: it restores the saved mute state of five audio sources and their on/off
 * buttons, shows the player's name and avatar, and animates the coin balance. Each menu handler
 * opens another screen and then calls Hide; Show re-applies saved settings and the name when the
 * player returns. The shown balance, currentCoin, lags the stored COIN value: ShowCoinFx flies an
 * effect to the coin text and then starts Counting, which eases currentCoin up, while Update draws
 * it rounded every frame. FreeCoin limits rewarded ads with a daily counter kept in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HomeManager : Singleton<HomeManager>
{
    public Image avatarImage;
    public Text playernameText, versionText, coinText;
    public GameObject soundOnButton, soundOffButton;
    public GameObject musicOnButton, musicOffButton;
    public Canvas profileCanvas;
    public SpriteRenderer backgroundRenderer;
    public GameObject title;

    public GameObject coinFx;
    public Text freecoinRewardText;

    public Text numberOfGift;
    /// <summary>
    /// Counts down in Update until it passes zero. Start overwrites it with showComputerAdsBy, so
    /// the inspector value of 60 holds only until Start runs.
    /// </summary>
    public float fAdsTimer = 60;

    /// <summary>
    /// Found by tag in Start; if a tag has no object, FindGameObjectWithTag returns null and the
    /// GetComponent call throws.
    /// </summary>
    private AudioSource musicSource, soundSource, closeSource, coinSource, messageSource;

    /// <summary>
    /// Holds the inspector colour of the name text, read before ChangeColor runs, so the normal
    /// case can put it back.
    /// </summary>
    private Color playernameColor;
    private Canvas canvas;

    /// <summary>
    /// Float so SmoothDamp can move it by fractions; fVel is SmoothDamp's velocity state and keeps
    /// its value from one Counting run to the next.
    /// </summary>
    private float currentCoin;
    private float fVel;
    // Use this for initialization
    void Start()
    
        {
        musicSource = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        soundSource = GameObject.FindGameObjectWithTag("Sound").GetComponent<AudioSource>();
        closeSource = GameObject.FindGameObjectWithTag("CloseSound").GetComponent<AudioSource>();
        coinSource = GameObject.FindGameObjectWithTag("CoinSound").GetComponent<AudioSource>();
        messageSource = GameObject.FindGameObjectWithTag("MessageSound").GetComponent<AudioSource>();

        // The default of 1 means music and sound start on when nothing has been saved yet; the
        // sound setting covers four sources together.
        if (PlayerPrefs.GetInt("MusicOn", 1) == 1)
            {
            musicOnButton.SetActive(true);
            musicOffButton.SetActive(false);
            musicSource.mute = false;
            }
        else
            {
            musicOnButton.SetActive(false);
            musicOffButton.SetActive(true);
            musicSource.mute = true;
            }
        if (PlayerPrefs.GetInt("SoundOn", 1) == 1)
            {
            soundOnButton.SetActive(true);
            soundOffButton.SetActive(false);
            soundSource.mute = false;
            closeSource.mute = false;
            coinSource.mute = false;
            messageSource.mute = false;
            }
        else
            {
            soundOnButton.SetActive(false);
            soundOffButton.SetActive(true);
            soundSource.mute = true;
            closeSource.mute = true;
            coinSource.mute = true;
            messageSource.mute = true;
            }
        // Hide and Show switch this canvas on and off, and Update's back-key check uses its state.
        canvas = GetComponent<Canvas>();
        avatarImage.sprite = ResourcesManager.Instance.playerDefaultAvatar;

        playernameColor = playernameText.color;
        ChangeColor();
        // Starting the shown balance at the stored value means no counting animation plays when
        // the scene loads.
        currentCoin = PlayerPrefs.GetInt(GameManager.COIN, 0);
        fAdsTimer = ResourcesManager.Instance.showComputerAdsBy;
        UpdateName();
        freecoinRewardText.text = "+" + ResourcesManager.Instance.adsReward;
        }

    // Update is called once per frame
    void Update()
    
        {
        // Adding 0.5 before the int cast rounds to the nearest whole number for non-negative
        // values, e.g. 99.6 becomes 100.1 and then 100.
        coinText.text = ((int) (currentCoin + 0.5f)).ToString();

        numberOfGift.text = GiftManager.Instance.numberOfGift.ToString();
        // The badge's parent object is hidden while there are no gifts, so no "0" badge appears.
        if (GiftManager.Instance.numberOfGift == 0)
            {
            numberOfGift.transform.parent.gameObject.SetActive(false);
            }
        else
            {
            numberOfGift.transform.parent.gameObject.SetActive(true);
            }

        // On Android the back button arrives as Escape; moveTaskToBack(true) sends the app to the
        // background instead of quitting. It only happens while this canvas is shown.
        if (canvas.isActiveAndEnabled && Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
            {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            objActivity.Call<bool>("moveTaskToBack", true);
            }

        // Stops once the timer is no longer positive, so it can end just below zero, e.g. 0.01
        // minus a 0.016 frame gives -0.006.
        if (fAdsTimer > 0)
            fAdsTimer -= Time.deltaTime;
        }

    public void ShowProfile()
    
        {
        ProfileManager.Instance.Show();
        Hide();
        }

    public void ShowFriends()
        {
        FriendsManager.Instance.Show();
        Hide();
        }

    public void ShowRank()
    
        {
        RankPopup.Instance.Show();
        Hide();
        }

    public void SoundOn()
        {
        PlayerPrefs.SetInt("SoundOn",1);
        soundOnButton.SetActive(true);
        soundOffButton.SetActive(false);
        soundSource.mute = false;
        closeSource.mute = false;
        coinSource.mute = false;
        messageSource.mute = false;
        }

    public void SoundOff()
        {
        PlayerPrefs.SetInt("SoundOn", 0);
        soundOnButton.SetActive(false);
        soundOffButton.SetActive(true);
        soundSource.mute = true;
        closeSource.mute = true;
        coinSource.mute = true;
        messageSource.mute = true;
        }

    public void MusicOn()
        {
        PlayerPrefs.SetInt("MusicOn", 1);
        musicOnButton.SetActive(true);
        musicOffButton.SetActive(false);
        musicSource.mute = false;
        }

    public void MusicOff()
        {
        PlayerPrefs.SetInt("MusicOn", 0);
        musicOnButton.SetActive(false);
        musicOffButton.SetActive(true);
        musicSource.mute = true;
        }

    public void PlayComputer()
        {
        BetPopup.Instance.Show();
        Hide();
        Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayComputer");
        }
    /// <summary>
    /// Same steps as PlayComputer.
    /// </summary>
    public void PlayComputer2()
        {
        BetPopup.Instance.Show();
        Hide();
        Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayComputer");
        }
    public void ShowSelectPlayerPopup()
        {
        OnlineBetPopup.Instance.Show();
        Hide();
        // This entry sets the static flag to false and ShowPrivateRoomPopup sets it to true, so
        // the flag records which of the two was used last.
        GameManager.isFriendRoom = false;
        Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayMultiplayer");
        }
    public void ShowPrivateRoomPopup()
        {
        PrivateRoomPopup.Instance.Show();
        Hide();
        GameManager.isFriendRoom = true;
        Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayPrivateRoom");
        }
    public void ShowShop()
        {
        ShopPopup.Instance.Show(0);
        Hide();
        }
    public void FreeCoin()
        {
        if(Application.internetReachability == NetworkReachability.NotReachable)
            {
            AlertManager.Instance.Show("No Internet Connection !!!", 1);
            return;
            }
        int iNowDay = GameManager.Today;
        // The day is stored as a count of days. The -1 default makes the first call ever reset the
        // count, and any change of day starts a fresh daily allowance.
        if (PlayerPrefs.GetInt("LastFreeCoinDay", -1) != iNowDay)
            {
            // Resetting the counter when the day changes gives a new allowance, even if
            // yesterday's limit was reached.
            PlayerPrefs.SetInt("AdsCount", 0);
            PlayerPrefs.SetInt("LastFreeCoinDay", iNowDay);
            }

        GiftManager.Instance.CheckNumberofGift();

        // With maxDailyAds of 5, calls that find counts 0 to 4 go on, and the call that finds 5 is
        // refused.
        if (PlayerPrefs.GetInt("AdsCount", 0) >= ResourcesManager.Instance.maxDailyAds)
            {
            AlertManager.Instance.Show("You reached maximum free coin today !!!", 1);
            return;
            }

        // The slot is used up when the ad is requested, whatever the ad's outcome.
        PlayerPrefs.SetInt("AdsCount", PlayerPrefs.GetInt("AdsCount",0) + 1);

        // The ad type is set on the shared instance before the ad call, so the value is in place
        // when the ad is shown.
        Immortal.Instance.AdsType = (int)Immortal.AdsTypes.FreeCoins;
        Immortal.Instance.ShowUnityRewardedAd();

        Firebase.Analytics.FirebaseAnalytics.LogEvent("FreeCoin");
        }

    public void Help()
        {
        HelpPopup.Instance.Show(null);
        }

    public void Events()
        {
        EventsPopup.Instance.Show();
        }

    public void ShowGift()
        {
        GiftManager.Instance.Show();
        Hide();
        }

    public void Show()
    {
        canvas.enabled = true;
        title.SetActive(true);

        // Repeats Start's restore steps so the buttons and mutes match the saved settings when the
        // screen comes back.
        if (PlayerPrefs.GetInt("MusicOn", 1) == 1)
            {
            musicOnButton.SetActive(true);
            musicOffButton.SetActive(false);
            musicSource.mute = false;
            }
        else
            {
            musicOnButton.SetActive(false);
            musicOffButton.SetActive(true);
            musicSource.mute = true;
            }
        if (PlayerPrefs.GetInt("SoundOn", 1) == 1)
            {
            soundOnButton.SetActive(true);
            soundOffButton.SetActive(false);
            soundSource.mute = false;
            closeSource.mute = false;
            coinSource.mute = false;
            messageSource.mute = false;
            }
        else
            {
            soundOnButton.SetActive(false);
            soundOffButton.SetActive(true);
            soundSource.mute = true;
            closeSource.mute = true;
            coinSource.mute = true;
            messageSource.mute = true;
            }
        UpdateName();
    }

    public void Hide()
    {
        canvas.enabled = false;
        title.SetActive(false);
    }

    public void UpdateBackground()
    {
        // Updates every object tagged Background when called; FindGameObjectsWithTag does not
        // return inactive objects, so those keep their old sprite.
        GameObject[] backgrounds = GameObject.FindGameObjectsWithTag("Background");
        for (int i = 0; i < backgrounds.Length; i++)
        {
            SpriteRenderer sr = backgrounds[i].GetComponent<SpriteRenderer>();
            sr.sprite = ResourcesManager.Instance.GetCurrentBackground();
        }
    }

    public void UpdateAvatar()
    {
        avatarImage.sprite = ResourcesManager.Instance.GetCurrentAvatar();
    }
    
    public void UpdateName()
    
        {
        // When no name is stored, the "Guest-" name is built from the unique ID for display only
        // and is not saved.
        playernameText.text = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
        }

    public void PlayButtonSound()
        {
        soundSource.Play();
        }
    public void ChangeColor()
        {
        // Admin takes precedence over the fake-name colour.
        if (GameManager.isAdmin)
            {
            playernameText.color = Color.red;
            }
        else if (GameManager.isFakeName)
            {
            playernameText.color = Color.magenta;
            }
        else
            {
            playernameText.color = playernameColor;
            }
        }
    /// <summary>
    /// Must be started with StartCoroutine. The effect and both children are switched off, and
    /// after one frame the effect and its first child are switched back on, so the effect starts
    /// again from the screen centre in pixel coordinates.
    /// </summary>
    public IEnumerator ShowCoinFx()
        {
        coinSource.Play();
        coinFx.SetActive(false);
        coinFx.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
        coinFx.transform.GetChild(0).gameObject.SetActive(false);
        coinFx.transform.GetChild(1).gameObject.SetActive(false);
        yield return null;
        coinFx.SetActive(true);
        coinFx.transform.GetChild(0).gameObject.SetActive(true);

        Vector3 target = coinText.transform.position;
        Vector3 vVel = Vector3.zero;
        // Moves one SmoothDamp step (0.3 s smoothing) per fixed update and stops within 10 units
        // of the coin text, since SmoothDamp only nears the target.
        while ((target - coinFx.transform.position).magnitude > 10)
        {
            coinFx.transform.position = Vector3.SmoothDamp(coinFx.transform.position, target, ref vVel, .3f);
            yield return new WaitForFixedUpdate();
        }
        // Swaps the first child for the second at arrival and leaves it shown for half a second
        // before the count starts.
        coinFx.transform.GetChild(0).gameObject.SetActive(false);
        coinFx.transform.GetChild(1).gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        coinFx.SetActive(false);
        StartCoroutine(Counting());
    }

    public IEnumerator Counting()
    {
        // The target is read again after each step, so coins saved during the count extend it. If
        // the stored balance is at or below currentCoin (e.g. 80 against 100), the loop is skipped
        // and the shown value jumps straight to the target.
        int target = PlayerPrefs.GetInt(GameManager.COIN, 0);
        while (target - currentCoin > 0.01f)
        {
            currentCoin = Mathf.SmoothDamp(currentCoin, target, ref fVel, .5f);
            yield return new WaitForFixedUpdate();
            target = PlayerPrefs.GetInt(GameManager.COIN, 0);
        }
        // Sets the exact value once the gap is under 0.01, so rounding in Update cannot show a
        // value one short.
        currentCoin = target;
    }
}
