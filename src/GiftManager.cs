using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GiftManager : Singleton<GiftManager>
{
    public Text fbCoinText;
    public Text dailyCoinText;
    public Text videoCoinText;
    public Text rateCoinText;
    public Text dailyTimeText;

    public Button fbButton;
    public Button dailyButton;
    public Button videoButton;
    public Button rateButton;

    public int numberOfGift;

    private GameObject firstChild;
    private float fLastTimer = 1;
    private Coroutine effect;
    private int hours;
    private int minutes;
    private int seconds;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        numberOfGift = CheckNumberofGift();
    }

    void Update()
    {
        if (firstChild.activeInHierarchy)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
#if UNITY_ANDROID
                if (Application.platform == RuntimePlatform.Android)
                {
                    Hide();
                }
#endif
            }

            if (PlayerPrefs.GetString(GameManager.PLAYERFBID, string.Empty).Length > 0)
            {
                fbButton.interactable = false;
            }
            else fbButton.interactable = true;

            if (PlayerPrefs.GetInt("Rated", 0) == 1)
            {
                rateButton.interactable = false;
            }
            else rateButton.interactable = true;

            //DailyReward
            int lastGiftDay = PlayerPrefs.GetInt("LastGiftDay", -1);
            if (lastGiftDay != GameManager.Today)
            {
                PlayerPrefs.SetInt("LastGiftDay", GameManager.Today);
                dailyButton.interactable = true;
                dailyCoinText.gameObject.SetActive(true);
                dailyTimeText.gameObject.SetActive(false);
                dailyCoinText.text = "+" + ResourcesManager.Instance.dailyRewardCoins[PlayerPrefs.GetInt("DailyReward", 0) % ResourcesManager.Instance.dailyRewardCoins.Length];
            }
            DateTime tomorrow = DateTime.Now.AddDays(1).Date;
            TimeSpan duration = tomorrow - DateTime.Now;
            hours = (int)duration.TotalHours;
            minutes = (int)duration.TotalMinutes - (hours * 60);
            seconds = (int)duration.TotalSeconds - (hours * 60 * 60) - (minutes * 60);
            dailyTimeText.text = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
        }
    }

    public void Show()
    {
        fbCoinText.text = "+" + ResourcesManager.Instance.fbConnectReward.ToString();
        dailyCoinText.text = "+" + ResourcesManager.Instance.dailyRewardCoins[PlayerPrefs.GetInt("DailyReward", 0) % ResourcesManager.Instance.dailyRewardCoins.Length];
        videoCoinText.text = "+" + ResourcesManager.Instance.adsReward.ToString();
        rateCoinText.text = "+5";

        int lastGiftDay = PlayerPrefs.GetInt("LastGiftDay", -1);
        if (lastGiftDay != GameManager.Today)
        {
            PlayerPrefs.SetInt("LastGiftDay", GameManager.Today);
            dailyButton.interactable = true;
            dailyCoinText.gameObject.SetActive(true);
            dailyTimeText.gameObject.SetActive(false);
            dailyCoinText.text = "+" + ResourcesManager.Instance.dailyRewardCoins[PlayerPrefs.GetInt("DailyReward", 0) % ResourcesManager.Instance.dailyRewardCoins.Length];
        }
        else if (PlayerPrefs.GetInt("DayRewarded", -1) == lastGiftDay)
        {
            dailyButton.interactable = false;
            dailyTimeText.gameObject.SetActive(true);
            dailyCoinText.gameObject.SetActive(false);
        }
        else
        {
            dailyButton.interactable = true;
            dailyCoinText.gameObject.SetActive(true);
            dailyTimeText.gameObject.SetActive(false);
            dailyCoinText.text = "+" + ResourcesManager.Instance.dailyRewardCoins[PlayerPrefs.GetInt("DailyReward", 0) % ResourcesManager.Instance.dailyRewardCoins.Length];
        }

        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(ShowEffect());

        Firebase.Analytics.FirebaseAnalytics.LogEvent("ShowGift");
    }

    public void Hide()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(HideEffect());
        HomeManager.Instance.Show();
        numberOfGift = CheckNumberofGift();
    }

    IEnumerator ShowEffect()
    {
        firstChild.SetActive(true);
        Transform board = firstChild.transform.GetChild(0);
        float fTimer = 0;
        while (fTimer < 2.2f)
        {
            float f = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(f, f);
            fLastTimer = fTimer;
            fTimer += Time.deltaTime * 7;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator HideEffect()
    {
        Transform board = firstChild.transform.GetChild(0);
        float fTimer = fLastTimer;
        while (fTimer > 0)
        {
            float f = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(f, f);
            fTimer -= Time.deltaTime * 9;
            yield return new WaitForFixedUpdate();
        }
        firstChild.SetActive(false);
    }

    public void LoginFacebook()
    {
        ProfileManager.Instance.LoginFacebook();
    }

    public void GetDaily()
    {
        Immortal.Instance.AdsType = (int)Immortal.AdsTypes.DailyReward;
        Immortal.Instance.ShowUnityRewardedAd();
    }

    public void RewardDaily()
    {
        dailyButton.interactable = false;
        dailyTimeText.gameObject.SetActive(true);
        dailyCoinText.gameObject.SetActive(false);

        PlayerPrefs.SetInt("DayRewarded", GameManager.Today);
        int daily = PlayerPrefs.GetInt("DailyReward", 0);
        GameManager.Instance.AddCoin(ResourcesManager.Instance.dailyRewardCoins[daily % ResourcesManager.Instance.dailyRewardCoins.Length], () =>
        {
            StartCoroutine(HomeManager.Instance.ShowCoinFx());
            PlayerPrefs.SetInt("DailyReward", (daily + 1));
        });
    }

    public void WatchAds()
    {
        HomeManager.Instance.FreeCoin();
    }

    public void Rate()
    {
        ProfileManager.Instance.Rate();
    }

    public int CheckNumberofGift()
    {
        int number = 0;
        if (PlayerPrefs.GetString(GameManager.PLAYERFBID, string.Empty).Length == 0)
        {
            number++;
        }

        if (PlayerPrefs.GetInt("Rated", 0) == 0)
        {
            number++;
        }

        int lastGiftDay = PlayerPrefs.GetInt("LastGiftDay", -1);
        if (lastGiftDay != GameManager.Today)
        {
            number++;
        }
        else if (PlayerPrefs.GetInt("DayRewarded", -1) != lastGiftDay)
        {
            number++;
        }

        int today = GameManager.Today;

        if (PlayerPrefs.GetInt("LastFreeCoinDay", -1) != today)
        {
            PlayerPrefs.SetInt("AdsCount", 0);
            PlayerPrefs.SetInt("LastFreeCoinDay", today);
        }
        if (PlayerPrefs.GetInt("AdsCount", 0) < ResourcesManager.Instance.maxDailyAds)
        {
            number++;
        }

        numberOfGift = number;

        return number;
    }
}
