/*
 * Holds the values and item lists set on the scene, and the index of each chosen item, read from
 * GameManager's PlayerPrefs keys.
 */
using System;
using UnityEngine;

/// <summary>
/// The scene's values and art: rewards, bets, levels, the database's URL and the items to choose.
/// </summary>
public class ResourcesManager : Singleton<ResourcesManager>
{
    /// <summary>
    /// One item you can choose: its picture and its cost.
    /// </summary>
    [Serializable]
    public class Item
    {
        public Sprite icon;
        public int cost;
    }

    public int twoWinCoin, threeWinCoin, fourWinCoin;
    public int safeBetValue, standardValue, highRollerValue;
    public int adsReward;
    public int fbConnectReward;
    public int[] dailyRewardCoins;
    public int maxDailyAds;
    public float showComputerAdsBy;
    public string databaseUrl;
    public int[] achievementLevelValues;
    public int[] starLevelValues;

    public Sprite playerDefaultAvatar;
    public Sprite fbAvatar;
    public Sprite[] achievements;

    public Item[] defaultAvatars;
    public Item[] cardDecks;
    public Item[] desks;
    public Item[] backgrounds;
    public Item[] chats;
    public Item[] effects;

    [HideInInspector]
    public int currentAvatar, currentCardDeck, currentDesk, currentBackground, currentChat, currentEffect;

    void Awake()
    {
        // The choices are read in Awake, so they are ready before any Start runs.
        UpdateValue();
    }

    /// <summary>
    /// Reads the choices that ProfileManager saves.
    /// </summary>
    public void UpdateValue()
    {
        // A missing key means item 0. A stored index must lie inside its array, since the getters
        // index it directly; the avatar's -1 is the one exception.
        currentAvatar = PlayerPrefs.GetInt(GameManager.AVATAR, 0);
        currentCardDeck = PlayerPrefs.GetInt(GameManager.UNOSTYLE, 0);
        currentDesk = PlayerPrefs.GetInt(GameManager.DESKSTYLE, 0);
        currentBackground = PlayerPrefs.GetInt(GameManager.BACKGROUNDSTYLE, 0);
        currentChat = PlayerPrefs.GetInt(GameManager.CHATSTYLE, 0);
        currentEffect = PlayerPrefs.GetInt(GameManager.EFFECTSTYLE, 0);
    }

    /// <summary>
    /// Avatar -1 is the Facebook picture.
    /// </summary>
    public Sprite GetCurrentAvatar()
    {
        // Any other index picks a default avatar's icon.
        if (currentAvatar == -1)
            return fbAvatar;
        return defaultAvatars[currentAvatar].icon;
    }

    public Sprite GetCurrentBackground()
    {
        return backgrounds[currentBackground].icon;
    }
}
