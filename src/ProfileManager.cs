/*
 * Runs the profile screen. It shows the player's stored stats, name and avatar, and fills
 * scrollable pickers for avatars, card decks, desks, backgrounds, chat packs and effects from
 * ResourcesManager's arrays; locked items are bought with the coin balance kept in PlayerPrefs.
 * Start must run before any Custom*, Choose* or EditAvatar call, because it caches the list
 * transforms and fills them with cells whose child index equals the array index. An optional extra
 * avatar cell for the downloaded profile picture sits last and is addressed as index -1. Choosing
 * an item saves it to PlayerPrefs, calls ResourcesManager.UpdateValue and moves the selection
 * mark, and a shortfall of coins opens the shop instead. Facebook login fetches the picture and
 * name through Graph API callbacks, and Update keeps the coin and play-time texts live while the
 * panel is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;
using UnityEngine.Events;
using Facebook.Unity;
using MiniJSON;

public class ProfileManager : Singleton<ProfileManager>
{
    /// <summary>
    /// Large avatar on the profile. Start, ChooseAvatar, RefreshAvatar, GetPictureCallback and
    /// StartGetImage all overwrite it.
    /// </summary>
    public Image avatarImage;
    public InputField playernameText;
    public GameObject fbLoginButton;
    public GameObject fbLogoutButton;
    public Button editAvatarButton;
    public Button editNameButton;
	/// <summary>
	/// Customisation panel that holds the five item pickers. Show closes it, and the Android back
	/// key closes it before the whole panel.
	/// </summary>
	public GameObject board;
    /// <summary>
    /// Avatar picker panel; Start takes the ScrollRect from its first child rather than from the
    /// panel itself.
    /// </summary>
    public GameObject avatarView;
	public GameObject unoView;
	public GameObject deskView;
	public GameObject backgroundView;
    public GameObject chatView;
    public GameObject effectView;

	/// <summary>
	/// Tab buttons for the five pickers; each Custom* method makes its own tab non-interactable to
	/// show which tab is open.
	/// </summary>
	public Button unoButton;
	public Button deskButton;
	public Button backgroundButton;
    public Button chatButton;
    public Button effectButton;

    public Text coinText;

    public Image backgroundImage;

    public Text timetotalText;
    public Text timedayText;

    public Text gamewonText;

    public Text achieText;
    public Text starText;

    public Image achieImage;
    /// <summary>
    /// Star icons; Show and RefreshStars activate the first N, where N is the stored star count.
    /// </summary>
    public Image[] starsImage;

    [Space]
    public GameObject item;
    public Text fbconnectRewardText;

	/// <summary>
	/// Root of the visible panel, cached in Start; Update only formats texts and handles the back
	/// key while this is active in the hierarchy.
	/// </summary>
	GameObject firstChild;

    void Start()
	{
		// Daily reset: when the stored day differs from GameManager.Today, today's play time is
		// zeroed. The -1 default makes the first run always reset.
		int lastDay = PlayerPrefs.GetInt(GameManager.LASTDAY, -1);
		if(lastDay != GameManager.Today)
		{
			PlayerPrefs.SetInt(GameManager.LASTDAY, GameManager.Today);
			PlayerPrefs.SetFloat(GameManager.GAMETIMEDAY, 0);
		}

		firstChild = transform.GetChild(0).gameObject;
        avatarImage.sprite = ResourcesManager.Instance.playerDefaultAvatar;
        fbconnectRewardText.text = "+" + ResourcesManager.Instance.fbConnectReward;

        // The avatar ScrollRect is one level below avatarView, while the other five views carry
        // their ScrollRect directly.
        avatarList = avatarView.transform.GetChild(0).GetComponent<ScrollRect>().content.transform;
        unoList = unoView.GetComponent<ScrollRect>().content.transform;
		deskList = deskView.GetComponent<ScrollRect>().content.transform;
        backgroundList = backgroundView.GetComponent<ScrollRect>().content.transform;
        chatList = chatView.GetComponent<ScrollRect>().content.transform;
        effectList = effectView.GetComponent<ScrollRect>().content.transform;

        //default avatar
        for(int i = 0; i < ResourcesManager.Instance.defaultAvatars.Length; i++)
        {
            // A per-iteration copy, because a for-loop variable is shared across iterations and
            // every lambda capturing i would see its final value.
            var index = i;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.defaultAvatars[i].icon;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseAvatar(index));

            // Hides the price overlay when the item is free (cost 0 or less) or its unlock flag
            // (key AVATARUNLOCK plus the index, e.g. index 3 gives AVATARUNLOCK + "3") is 1.
            if(ResourcesManager.Instance.defaultAvatars[i].cost <= 0 || PlayerPrefs.GetInt(GameManager.AVATARUNLOCK + i, 0) == 1)
            {
                theChild.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                // Tapping the price overlay also calls ChooseAvatar, which performs the purchase.
                theChild.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => ChooseAvatar(index));
                theChild.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = ResourcesManager.Instance.defaultAvatars[i].cost.ToString();
            }
            
            // worldPositionStays false keeps the prefab's local layout under the ScrollRect
            // content.
            newcell.transform.SetParent(avatarList, false);
        }

        //fb avatar
        if (PlayerPrefs.GetInt(GameManager.FBAVATAR, 0) == 1)
        {
            // The picture cell is appended after all default avatars, so it is the last child;
            // index -1 tells ChooseAvatar to skip any purchase.
            int index = -1;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.fbAvatar;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseAvatar(index));
            theChild.transform.GetChild(1).gameObject.SetActive(false);
            newcell.transform.SetParent(avatarList, false);
        }

        //uno
        for(int i = 0; i < ResourcesManager.Instance.cardDecks.Length; i++)
		{
			var index = i;
			GameObject newcell = Instantiate(item);
			Transform theChild = newcell.transform.GetChild(0);
			theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.cardDecks[i].icon;
			theChild.GetComponent<Button>().onClick.AddListener(() => ChooseUno(index));
            if (ResourcesManager.Instance.cardDecks[i].cost <= 0 || PlayerPrefs.GetInt(GameManager.UNOUNLOCK + i, 0) == 1)
            {
                theChild.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                theChild.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => ChooseUno(index));
                theChild.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = ResourcesManager.Instance.cardDecks[i].cost.ToString();
            }
            newcell.transform.SetParent(unoList, false);
		}

		//desk
        for (int i = 0; i < ResourcesManager.Instance.desks.Length; i++)
        {
            var index = i;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.desks[i].icon;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseDesk(index));
            if (ResourcesManager.Instance.desks[i].cost <= 0 || PlayerPrefs.GetInt(GameManager.DESKUNLOCK + i, 0) == 1)
            {
                theChild.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                theChild.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => ChooseDesk(index));
                theChild.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = ResourcesManager.Instance.desks[i].cost.ToString();
            }
            newcell.transform.SetParent(deskList, false);
        }

        //background
        for (int i = 0; i < ResourcesManager.Instance.backgrounds.Length; i++)
        {
            var index = i;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.backgrounds[i].icon;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseBackground(index));
            if (ResourcesManager.Instance.backgrounds[i].cost <= 0 || PlayerPrefs.GetInt(GameManager.BACKGROUNDUNLOCK + i, 0) == 1)
            {
                theChild.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                theChild.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => ChooseBackground(index));
                theChild.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = ResourcesManager.Instance.backgrounds[i].cost.ToString();
            }
            newcell.transform.SetParent(backgroundList, false);
        }

        //chat
        for (int i = 0; i < ResourcesManager.Instance.chats.Length; i++)
        {
            var index = i;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.chats[i].icon;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseChat(index));
            if (ResourcesManager.Instance.chats[i].cost <= 0 || PlayerPrefs.GetInt(GameManager.CHATUNLOCK + i, 0) == 1)
            {
                theChild.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                theChild.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => ChooseChat(index));
                theChild.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = ResourcesManager.Instance.chats[i].cost.ToString();
            }
            newcell.transform.SetParent(chatList, false);
        }

        //effect
        for (int i = 0; i < ResourcesManager.Instance.effects.Length; i++)
        {
            var index = i;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.effects[i].icon;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseEffect(index));
            if (ResourcesManager.Instance.effects[i].cost <= 0 || PlayerPrefs.GetInt(GameManager.EFFECTUNLOCK + i, 0) == 1)
            {
                theChild.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                theChild.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => ChooseEffect(index));
                theChild.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = ResourcesManager.Instance.effects[i].cost.ToString();
            }
            newcell.transform.SetParent(effectList, false);
        }
		
		// Opens the card-deck tab by default and marks the current deck.
		CustomUno();
	}

	void Update()
	{
        // Reads the coin balance from PlayerPrefs every frame, so spending or rewards from
        // elsewhere appear without any callback.
        coinText.text = PlayerPrefs.GetInt(GameManager.COIN, 0).ToString();
        if (firstChild.activeInHierarchy)
        {
            
            // Back key is handled only on Android. It closes the innermost open layer first:
            // avatar picker, then customisation board, then the whole panel.
            if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
            {
                if (avatarView.activeInHierarchy)
                {
                    HideAvatarView();
                }
				else if (board.activeInHierarchy)
				{
					HideBoard();
				}
                else
                {
                    Hide();
                }
            }

            // TimeSpan.Hours is 0 to 23, so any whole days in today's time are not shown; only
            // hours and minutes appear.
            float gameTimeDay = PlayerPrefs.GetFloat(GameManager.GAMETIMEDAY, 0);
            TimeSpan t1 = TimeSpan.FromSeconds(gameTimeDay);
            string dayStr = string.Empty;
            dayStr += t1.Hours + " hours ";
            dayStr += t1.Minutes + " minutes";
            timedayText.text = dayStr;

            // Total time is split into 365-day years, 30-day months and leftover days, followed by
            // hours and minutes.
            float gameTimeTotal = PlayerPrefs.GetFloat(GameManager.GAMETIMETOTAL, 0);
            TimeSpan t2 = TimeSpan.FromSeconds(gameTimeTotal);
            string totalStr = string.Empty;
            if(t2.Days/365 > 0)
            {
                totalStr += t2.Days / 365 + " years ";
            }
            // Example: 400 days gives 400/365 = 1 year, 400 - 365 = 35 remaining, 35/30 = 1 month
            // and 35 - 30 = 5 days. Zero year, month and day parts are left out, but hours and
            // minutes always appear.
            if ((t2.Days - (t2.Days / 365) * 365) / 30 > 0)
            {
                totalStr += ((t2.Days - (t2.Days / 365) * 365) / 30) + " months ";
            }
            if (t2.Days - (t2.Days / 365) * 365 - ((t2.Days - (t2.Days / 365) * 365) / 30) * 30 > 0)
            {
                totalStr += (t2.Days - (t2.Days / 365) * 365 - ((t2.Days - (t2.Days / 365) * 365) / 30) * 30) + " days ";
            }
            totalStr += t2.Hours + " hours ";
            totalStr += t2.Minutes + " minutes";
            timetotalText.text = totalStr;
        }
    }

    /// <summary>
    /// Opens the panel at its top level with both sub-views closed, then fills every label from
    /// PlayerPrefs so the texts are correct before the next Update.
    /// </summary>
    public void Show()
	{
        firstChild.SetActive(true);
        avatarView.SetActive(false);
		board.SetActive(false);

        // A non-empty stored Facebook id means the player is logged in; name and avatar editing
        // are then disabled and only the logout button shows.
        if(PlayerPrefs.GetString(GameManager.PLAYERFBID, string.Empty).Length > 0)
        {
            fbLoginButton.SetActive(false);
            fbLogoutButton.SetActive(true);

            playernameText.interactable = false;
            editAvatarButton.interactable = false;
            editNameButton.interactable = false;
        }
        else
        {
            fbLoginButton.SetActive(true);
            fbLogoutButton.SetActive(false);

            playernameText.interactable = true;
            editAvatarButton.interactable = true;
            editNameButton.interactable = true;
        }

        // When no name is saved, a "Guest-" name built from OnlineController's unique id is
        // displayed but not stored.
        playernameText.text = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());

        gamewonText.text = PlayerPrefs.GetInt(GameManager.GAMEWON, 0).ToString();

        // Defaults to 1 star when none is stored.
        int stars = PlayerPrefs.GetInt(GameManager.GAMESTAR, 1);
        starText.text = stars.ToString();

        for(int i =0; i< starsImage.Length; i++)
        {
            if(i<stars)
                starsImage[i].gameObject.SetActive(true);
            else
                starsImage[i].gameObject.SetActive(false);
        }

        // The achievement level must be at least 1, because it indexes the achievements array as
        // achie - 1. Levels outside 1 to 5 leave the label's previous text unchanged.
        int achie = PlayerPrefs.GetInt(GameManager.GAMEACHIE, 1);
        achieImage.sprite = ResourcesManager.Instance.achievements[achie-1];

        if(achie == 1)
            achieText.text = "Wood";
        else if(achie == 2)
            achieText.text = "Bronze";
        else if (achie == 3)
            achieText.text = "Silver";
        else if (achie == 4)
            achieText.text = "Gold";
        else if (achie == 5)
            achieText.text = "Crown";

        // Same formatting as in Update.
        float gameTimeDay = PlayerPrefs.GetFloat(GameManager.GAMETIMEDAY, 0);
        TimeSpan t1 = TimeSpan.FromSeconds(gameTimeDay);
        string dayStr = string.Empty;
        dayStr += t1.Hours + " hours ";
        dayStr += t1.Minutes + " minutes";
        timedayText.text = dayStr;

        float gameTimeTotal = PlayerPrefs.GetFloat(GameManager.GAMETIMETOTAL, 0);
        TimeSpan t2 = TimeSpan.FromSeconds(gameTimeTotal);
        string totalStr = string.Empty;
        if (t2.Days / 365 > 0)
        {
            totalStr += t2.Days / 365 + " years ";
        }
        if((t2.Days - (t2.Days / 365) * 365) / 30 > 0)
        {
            totalStr += ((t2.Days - (t2.Days / 365) * 365) / 30) + " months ";
        }
        if (t2.Days - (t2.Days / 365) * 365 - ((t2.Days - (t2.Days / 365) * 365) / 30) * 30 > 0)
        {
            totalStr += (t2.Days - (t2.Days / 365) * 365 - ((t2.Days - (t2.Days / 365) * 365) / 30) * 30) + " days ";
        }
        totalStr += t2.Hours + " hours ";
        totalStr += t2.Minutes + " minutes";
        timetotalText.text = totalStr;
    }

    /// <summary>
    /// Opens the shop and hides this panel without returning to the home screen, unlike Hide.
    /// </summary>
    public void ShowShop()
    {
        ShopPopup.Instance.Show(1);
        HideForShop();
    }

    /// <summary>
    /// Shows the avatar picker and marks the current avatar; for default avatars the child index
    /// equals the avatar index.
    /// </summary>
    public void EditAvatar()
    {
		avatarView.SetActive(true);
        for (int i = 0; i < avatarList.childCount; i++)
        {
            if (i == ResourcesManager.Instance.currentAvatar)
            {
                // The selected cell also has its price overlay hidden.
                avatarList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                avatarList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                avatarList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
        // currentAvatar -1 means the downloaded picture, so the last cell is marked.
        if(ResourcesManager.Instance.currentAvatar == -1)
        {
            avatarList.GetChild(avatarList.childCount - 1).GetChild(0).GetChild(0).gameObject.SetActive(true);
            avatarList.GetChild(avatarList.childCount - 1).GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
    }

    public void EditName()
    {
        // Only focuses the field; the new name is saved in OnEndEdit.
        playernameText.Select();
    }

	public void CustomBoard()
	{
		board.SetActive(true);
	}

	/// <summary>
	/// Shows only the deck picker, disables its own tab and marks the deck at
	/// ResourcesManager.currentCardDeck; the other four Custom* methods follow the same steps for
	/// their lists.
	/// </summary>
	public void CustomUno()
	{
		unoView.SetActive(true);
		deskView.SetActive(false);
		backgroundView.SetActive(false);
        chatView.SetActive(false);
        effectView.SetActive(false);

        unoButton.interactable = false;
		deskButton.interactable = true;
		backgroundButton.interactable = true;
        chatButton.interactable = true;
        effectButton.interactable = true;
        for (int i = 0; i < unoList.childCount; i++)
        {
            if (i == ResourcesManager.Instance.currentCardDeck)
            {
                unoList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                unoList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                unoList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Desk tab; marks the cell at ResourcesManager.currentDesk.
	/// </summary>
	public void CustomDesk()
	{
        deskView.SetActive(true);
		unoView.SetActive(false);
		backgroundView.SetActive(false);
        chatView.SetActive(false);
        effectView.SetActive(false);

        unoButton.interactable = true;
		deskButton.interactable = false;
		backgroundButton.interactable = true;
        chatButton.interactable = true;
        effectButton.interactable = true;
        for (int i = 0; i < deskList.childCount; i++)
        {
            if (i == ResourcesManager.Instance.currentDesk)
            {
                deskList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                deskList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                deskList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Background tab; marks the cell at ResourcesManager.currentBackground.
    /// </summary>
    public void CustomBackground()
	{
        backgroundView.SetActive(true);
        deskView.SetActive(false);
		unoView.SetActive(false);
        chatView.SetActive(false);
        effectView.SetActive(false);

        unoButton.interactable = true;
		deskButton.interactable = true;
		backgroundButton.interactable = false;
        chatButton.interactable = true;
        effectButton.interactable = true;
        for (int i = 0; i < backgroundList.childCount; i++)
        {
            if (i == ResourcesManager.Instance.currentBackground)
            {
                backgroundList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                backgroundList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                backgroundList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Chat tab; marks the cell at ResourcesManager.currentChat.
    /// </summary>
    public void CustomChat()
    {
        chatView.SetActive(true);
        deskView.SetActive(false);
        backgroundView.SetActive(false);
        unoView.SetActive(false);
        effectView.SetActive(false);

        unoButton.interactable = true;
        deskButton.interactable = true;
        backgroundButton.interactable = true;
        chatButton.interactable = false;
        effectButton.interactable = true;
        for (int i = 0; i < chatList.childCount; i++)
        {
            if (i == ResourcesManager.Instance.currentChat)
            {
                chatList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                chatList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                chatList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Effect tab; marks the cell at ResourcesManager.currentEffect.
    /// </summary>
    public void CustomEffect()
    {
        effectView.SetActive(true);
        deskView.SetActive(false);
        backgroundView.SetActive(false);
        chatView.SetActive(false);
        unoView.SetActive(false);

        unoButton.interactable = true;
        deskButton.interactable = true;
        backgroundButton.interactable = true;
        chatButton.interactable = true;
        effectButton.interactable = false;
        for (int i = 0; i < effectList.childCount; i++)
        {
            if (i == ResourcesManager.Instance.currentEffect)
            {
                effectList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                effectList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                effectList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Re-reads the star count and the star icons; the Choose* methods use it in their AddCoin
    /// callbacks.
    /// </summary>
    void RefreshStars()
    {
        int stars = PlayerPrefs.GetInt(GameManager.GAMESTAR, 1);
        starText.text = stars.ToString();

        for (int i = 0; i < starsImage.Length; i++)
        {
            if (i < stars)
                starsImage[i].gameObject.SetActive(true);
            else
                starsImage[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the large avatar and the sprite of the last list cell, which is the picture cell
    /// when one exists, and re-marks that cell if the picture is selected.
    /// </summary>
    public void RefreshAvatar()
    {
        avatarImage.sprite = ResourcesManager.Instance.GetCurrentAvatar();

        Transform theChild = avatarList.GetChild(avatarList.childCount - 1).GetChild(0);
        theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.GetCurrentAvatar();
        if (ResourcesManager.Instance.currentAvatar == -1)
        {
            avatarList.GetChild(avatarList.childCount - 1).GetChild(0).GetChild(0).gameObject.SetActive(true);
            avatarList.GetChild(avatarList.childCount - 1).GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Selects avatar number, buying it first if needed; -1 selects the downloaded picture and
    /// never buys.
    /// </summary>
    public void ChooseAvatar(int number)
    {
        // Free items still enter this branch on their first pick: with cost 0, coin >= 0 holds, so
        // the unlock flag is set and AddCoin receives 0.
        if (number > -1 && PlayerPrefs.GetInt(GameManager.AVATARUNLOCK + number, 0) == 0)
        {
            int coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
            // Example: 500 coins and cost 300 sets the unlock flag and deducts 300, leaving 200.
            // With 200 coins and cost 300, the shop opens and the selection stays as it was.
            if (coin >= ResourcesManager.Instance.defaultAvatars[number].cost)
            {
                // The unlock flag is written before AddCoin runs. AddCoin's callback starts
                // HomeManager's counting coroutine on this component and refreshes the stars.
                PlayerPrefs.SetInt(GameManager.AVATARUNLOCK + number, 1);
                
                GameManager.Instance.AddCoin(-ResourcesManager.Instance.defaultAvatars[number].cost, () => {StartCoroutine(HomeManager.Instance.Counting()); RefreshStars();});
            }
            else
            {
                ShopPopup.Instance.Show(1);
                HideForShop();
                return;
            }
        }
        // The choice is saved first; the lines after this rely on UpdateValue to make
        // currentAvatar and GetCurrentAvatar reflect it.
        PlayerPrefs.SetInt(GameManager.AVATAR, number);
        ResourcesManager.Instance.UpdateValue();
        avatarImage.sprite = ResourcesManager.Instance.GetCurrentAvatar();

        HomeManager.Instance.UpdateAvatar();
        HomeManager.Instance.PlayButtonSound();

        // For -1 no index matches, so this loop only clears the marks and the check below marks
        // the last cell.
        for (int i = 0; i < avatarList.childCount; i++)
        {
            if (i == number)
            {
                avatarList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                avatarList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                avatarList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
        if (ResourcesManager.Instance.currentAvatar == -1)
        {
            avatarList.GetChild(avatarList.childCount - 1).GetChild(0).GetChild(0).gameObject.SetActive(true);
            avatarList.GetChild(avatarList.childCount - 1).GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same purchase-then-select flow as ChooseAvatar, without the -1 case; number must be a valid
    /// cardDecks index.
    /// </summary>
    public void ChooseUno(int number)
    {
        if (PlayerPrefs.GetInt(GameManager.UNOUNLOCK + number, 0) == 0)
        {
            int coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
            if (coin >= ResourcesManager.Instance.cardDecks[number].cost)
            {
                PlayerPrefs.SetInt(GameManager.UNOUNLOCK + number, 1);
                GameManager.Instance.AddCoin(-ResourcesManager.Instance.cardDecks[number].cost, () => {StartCoroutine(HomeManager.Instance.Counting()); RefreshStars();});
            }
            else
            {
                ShopPopup.Instance.Show(1);
                HideForShop();
                return;
            }
        }
        // Saves the chosen deck index; UpdateValue then refreshes ResourcesManager's current
        // values.
        PlayerPrefs.SetInt(GameManager.UNOSTYLE, number);
        ResourcesManager.Instance.UpdateValue();

        HomeManager.Instance.PlayButtonSound();

        for (int i = 0; i < unoList.childCount; i++)
        {
            if (i == number)
            {
                unoList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                unoList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                unoList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Same flow for desks; number must be a valid desks index.
	/// </summary>
	public void ChooseDesk(int number)
	{
        if (PlayerPrefs.GetInt(GameManager.DESKUNLOCK + number, 0) == 0)
        {
            int coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
            if (coin >= ResourcesManager.Instance.desks[number].cost)
            {
                PlayerPrefs.SetInt(GameManager.DESKUNLOCK + number, 1);
                GameManager.Instance.AddCoin(-ResourcesManager.Instance.desks[number].cost, () => {StartCoroutine(HomeManager.Instance.Counting()); RefreshStars();});
            }
            else
            {
                ShopPopup.Instance.Show(1);
                HideForShop();
                return;
            }
        }
        PlayerPrefs.SetInt(GameManager.DESKSTYLE, number);
		ResourcesManager.Instance.UpdateValue();

        HomeManager.Instance.PlayButtonSound();

        for (int i = 0; i < deskList.childCount; i++)
        {
            if (i == number)
            {
                deskList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                deskList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                deskList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Same flow for backgrounds, with an added call so the home screen shows the new background at
	/// once.
	/// </summary>
	public void ChooseBackground(int number)
	{
        if (PlayerPrefs.GetInt(GameManager.BACKGROUNDUNLOCK + number, 0) == 0)
        {
            int coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
            if (coin >= ResourcesManager.Instance.backgrounds[number].cost)
            {
                PlayerPrefs.SetInt(GameManager.BACKGROUNDUNLOCK + number, 1);
                GameManager.Instance.AddCoin(-ResourcesManager.Instance.backgrounds[number].cost, () => {StartCoroutine(HomeManager.Instance.Counting()); RefreshStars();});
            }
            else
            {
                ShopPopup.Instance.Show(1);
                HideForShop();
                return;
            }
        }
        PlayerPrefs.SetInt(GameManager.BACKGROUNDSTYLE, number);
		ResourcesManager.Instance.UpdateValue();
        HomeManager.Instance.UpdateBackground();
        HomeManager.Instance.PlayButtonSound();

        for (int i = 0; i < backgroundList.childCount; i++)
        {
            if (i == number)
            {
                backgroundList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                backgroundList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                backgroundList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same flow for chat packs; number must be a valid chats index.
    /// </summary>
    public void ChooseChat(int number)
    {
        if (PlayerPrefs.GetInt(GameManager.CHATUNLOCK + number, 0) == 0)
        {
            int coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
            if (coin >= ResourcesManager.Instance.chats[number].cost)
            {
                PlayerPrefs.SetInt(GameManager.CHATUNLOCK + number, 1);
                GameManager.Instance.AddCoin(-ResourcesManager.Instance.chats[number].cost, () => { StartCoroutine(HomeManager.Instance.Counting()); RefreshStars(); });
            }
            else
            {
                ShopPopup.Instance.Show(1);
                HideForShop();
                return;
            }
        }
        PlayerPrefs.SetInt(GameManager.CHATSTYLE, number);
        ResourcesManager.Instance.UpdateValue();

        HomeManager.Instance.PlayButtonSound();

        for (int i = 0; i < chatList.childCount; i++)
        {
            if (i == number)
            {
                chatList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                chatList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                chatList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same flow for effects; number must be a valid effects index.
    /// </summary>
    public void ChooseEffect(int number)
    {
        if (PlayerPrefs.GetInt(GameManager.EFFECTUNLOCK + number, 0) == 0)
        {
            int coin = PlayerPrefs.GetInt(GameManager.COIN, 0);
            if (coin >= ResourcesManager.Instance.effects[number].cost)
            {
                PlayerPrefs.SetInt(GameManager.EFFECTUNLOCK + number, 1);
                GameManager.Instance.AddCoin(-ResourcesManager.Instance.effects[number].cost, () => { StartCoroutine(HomeManager.Instance.Counting()); RefreshStars(); });
            }
            else
            {
                ShopPopup.Instance.Show(1);
                HideForShop();
                return;
            }
        }
        PlayerPrefs.SetInt(GameManager.EFFECTSTYLE, number);
        ResourcesManager.Instance.UpdateValue();

        HomeManager.Instance.PlayButtonSound();

        for (int i = 0; i < effectList.childCount; i++)
        {
            if (i == number)
            {
                effectList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
                effectList.GetChild(i).GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                effectList.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Receives the name field's final text. Two exact phrases toggle hidden modes instead of
    /// renaming, and any other text becomes the player name.
    /// </summary>
    public void OnEndEdit(string s)
    {
		// Flips the "AutoName" pref between 0 and 1 and mirrors it into GameManager.isFakeName,
		// with an alert for each state.
		if (s == "rock on")
		{
			int isAuto = PlayerPrefs.GetInt("AutoName", 0);
			if(isAuto == 0)
			{
				PlayerPrefs.SetInt("AutoName", 1);
				GameManager.isFakeName = true;
				AlertManager.Instance.Show("Fake Mode Activated!!", 1f);
			}
			else
			{
				PlayerPrefs.SetInt("AutoName", 0);
                GameManager.isFakeName = false;
                AlertManager.Instance.Show("Fake Mode Deactivated!!", 1f);
            }

			// Puts the stored name back in the field so the phrase itself is never saved as the
			// name.
			playernameText.text = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
            OnlineController.Instance.ResetAvatarName();
            HomeManager.Instance.ChangeColor();
		}
		else if (s == "robin   hood")
		{
			int isAdmin = PlayerPrefs.GetInt("ADMIN", 0);
			if(isAdmin == 0)
			{
				PlayerPrefs.SetInt("ADMIN", 1);
				GameManager.isAdmin = true;
				AlertManager.Instance.Show("Admin Mode Activated!!", 1f);
			}
			else
			{
				PlayerPrefs.SetInt("ADMIN", 0);
				GameManager.isAdmin = false;
				AlertManager.Instance.Show("Admin Mode Deactivated!!", 1f);
			}

			playernameText.text = PlayerPrefs.GetString(GameManager.PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
            HomeManager.Instance.ChangeColor();
        }
        else
        {
            // Saves playernameText.text, which holds the same text as s when this runs as the
            // field's end-edit handler. An empty string is saved as well.
            PlayerPrefs.SetString(GameManager.PLAYERNAME, playernameText.text);
            AlertManager.Instance.Show("Name Changed!", 1f);
            HomeManager.Instance.UpdateName();

            // Passes the new name on to the ranking popup.
            RankPopup.Instance.WriteNewName();
        }
    }

    /// <summary>
    /// Closes the panel and both sub-views and shows the home screen; HideForShop does the same
    /// without showing home.
    /// </summary>
    public void Hide()
    {
        firstChild.SetActive(false);
        HomeManager.Instance.Show();
        HideAvatarView();
        HideBoard();
    }

    public void HideForShop()
    {
        firstChild.SetActive(false);
        HideAvatarView();
        HideBoard();
    }

    public void HideAvatarView()
    {
        avatarView.SetActive(false);
    }

	public void HideBoard()
	{
		board.SetActive(false);
	}

    //facebook
    public void LoginFacebook()
    {
        // When already logged in, the picture and name are fetched directly. That path skips
        // storing the user id, swapping the buttons and granting the reward, which only
        // AuthCallback does.
        var readPermissions = new List<string> { "public_profile", "email", "user_friends" };

        // Let's first check if we are already logged in.
        if (FB.IsLoggedIn)
        {
            //download picture
            FB.API("/me/picture?fields=url&width=146", HttpMethod.GET, GetPictureCallback);
            // The name reply is parsed by GetNameCallback.
            FB.API("me?fields=name", HttpMethod.GET, GetNameCallback);
        }
        else
        {
            FB.LogInWithReadPermissions(readPermissions, AuthCallback);
        }
    }

    /// <summary>
    /// The stored id is cleared even when the SDK reports no session, so Show treats the player as
    /// logged out; the saved name and picture stay.
    /// </summary>
    public void LogoutFacebook()
    {
        // Let's first check if we are already logged in.
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
        PlayerPrefs.SetString(GameManager.PLAYERFBID, string.Empty);
        fbLoginButton.SetActive(true);
        fbLogoutButton.SetActive(false);
    }
    
    /// <summary>
    /// Runs when the picture request returns; nothing happens unless a texture came back.
    /// </summary>
    void GetPictureCallback(IGraphResult result)
    {
        if (result.Texture != null)
        {
            // The pivot (0,0) is the bottom-left corner. The same sprite becomes the large avatar,
            // fbAvatar and the default avatar.
            avatarImage.sprite = ResourcesManager.Instance.fbAvatar = ResourcesManager.Instance.playerDefaultAvatar = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0, 0));

            string path = Path.Combine(Application.persistentDataPath, "player_avatar.png");
            File.WriteAllBytes(path, result.Texture.EncodeToPNG());
            PlayerPrefs.SetString(GameManager.PLAYERAVATARURL, "file://" + path);
            PlayerPrefs.SetInt(GameManager.AVATAR, -1);
            HomeManager.Instance.UpdateAvatar();

            //add in avatar list, in place of the cell of an earlier picture
            if (PlayerPrefs.GetInt(GameManager.FBAVATAR, 0) == 1)
                Destroy(avatarList.GetChild(avatarList.childCount - 1).gameObject);
            // The flag is set after the check so at most one picture cell is kept. Destroy is
            // deferred until the end of the frame, so the new cell appended next is the last child
            // when ChooseAvatar runs below.
            PlayerPrefs.SetInt(GameManager.FBAVATAR, 1);
            int index = -1;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.fbAvatar;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseAvatar(index));
            theChild.transform.GetChild(1).gameObject.SetActive(false);
            newcell.transform.SetParent(avatarList, false);

            // With -1, ChooseAvatar skips any purchase, plays the button sound and marks the last
            // cell.
            ChooseAvatar(-1);
        }
    }

    void GetNameCallback(IGraphResult result)
    {
        if (result.RawResult != null)
        {
            // Parses the raw JSON reply with MiniJSON; non-object replies yield null and are
            // ignored.
            var dict = Json.Deserialize(result.RawResult) as IDictionary<string, object>;

            if (dict != null && dict.ContainsKey("name"))
            {
                string name = dict["name"].ToString();
                PlayerPrefs.SetString(GameManager.PLAYERNAME, name);
                playernameText.text = name;
                HomeManager.Instance.UpdateName();
            }
        }
    }

    /// <summary>
    /// Share results are not used.
    /// </summary>
    void ShareCallback(IShareResult result)
    {
    }

    /// <summary>
    /// Runs after the login dialog; when login failed or was cancelled, FB.IsLoggedIn is false and
    /// nothing changes.
    /// </summary>
    void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            // Storing the user id is what makes Show treat the player as logged in.
            PlayerPrefs.SetString(GameManager.PLAYERFBID, aToken.UserId);

            //download picture
            FB.API("/me/picture?fields=url&width=146", HttpMethod.GET, GetPictureCallback);
            FB.API("me?fields=name", HttpMethod.GET, GetNameCallback);

            fbLoginButton.SetActive(false);
            fbLogoutButton.SetActive(true);

            //reward user
            if(PlayerPrefs.GetInt("FBReward", 0) == 0)
            {
                GameManager.Instance.AddCoin(ResourcesManager.Instance.fbConnectReward, () => { StartCoroutine(HomeManager.Instance.ShowCoinFx()); });
                PlayerPrefs.SetInt("FBReward", 1);
            }

            // If a first-time canvas is in the scene, login lets it move on to its next step.
            var firstTimeCanvas = FindObjectOfType<FirsttimeCanvas>();
            if(firstTimeCanvas != null)
            {
                firstTimeCanvas.Continue();
            }

            GiftManager.Instance.CheckNumberofGift();
        }
    }

    /// <summary>
    /// Coroutine (start it with StartCoroutine) that downloads an image with WWW and handles it
    /// exactly like GetPictureCallback.
    /// </summary>
    public IEnumerator StartGetImage()
    {
        string url = "http://waptai.com/picture/avatar-co-viet-nam-3.png";
        WWW www = new WWW(url);
        yield return www;
        // A texture converts to false through UnityEngine.Object's bool operator, so a failed
        // download creates nothing.
        if (www.texture)
        {
            avatarImage.sprite = ResourcesManager.Instance.fbAvatar = ResourcesManager.Instance.playerDefaultAvatar = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

            string path = Path.Combine(Application.persistentDataPath, "player_avatar.png");
            File.WriteAllBytes(path, www.texture.EncodeToPNG());
            PlayerPrefs.SetString(GameManager.PLAYERAVATARURL, "file://" + path);
            PlayerPrefs.SetInt(GameManager.AVATAR, -1);
            HomeManager.Instance.UpdateAvatar();

            //add in avatar list, in place of the cell of an earlier picture
            if (PlayerPrefs.GetInt(GameManager.FBAVATAR, 0) == 1)
                Destroy(avatarList.GetChild(avatarList.childCount - 1).gameObject);
            PlayerPrefs.SetInt(GameManager.FBAVATAR, 1);
            int index = -1;
            GameObject newcell = Instantiate(item);
            Transform theChild = newcell.transform.GetChild(0);
            theChild.GetComponent<Image>().sprite = ResourcesManager.Instance.fbAvatar;
            theChild.GetComponent<Button>().onClick.AddListener(() => ChooseAvatar(index));
            theChild.transform.GetChild(1).gameObject.SetActive(false);
            newcell.transform.SetParent(avatarList, false);

            ChooseAvatar(-1);
        }
    }

    /// <summary>
    /// Reports the user to the ranking popup with 0 on pause and 1 on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            RankPopup.Instance.UpdateUser(0);
        }
        else
        {
            RankPopup.Instance.UpdateUser(1);

            // pauseBy is 1 after ShareGooglePlus and 2 after Rate; returning from either gives 5
            // coins once, and the reset below keeps a later plain resume from paying again.
            if(pauseBy == 1 || pauseBy == 2)
            {
                GameManager.Instance.AddCoin(5, () => { StartCoroutine(HomeManager.Instance.ShowCoinFx()); });
            }
            pauseBy = 0;
        }
    }

    //unity ads
    public void Ads()
    {
        // The ad type must be set before showing the rewarded ad; Immortal handles the reward.
        Immortal.Instance.AdsType = (int)Immortal.AdsTypes.FreeCoins;
        Immortal.Instance.ShowUnityRewardedAd();
    }

    public void ShareFacebook()
    {
        string refLink = "https://play.google.com/store/apps/details?id=com.ixtelor.oonofriendsparty";
        // Shares the store link with empty title and description.
        FB.ShareLink(new System.Uri(refLink), string.Empty, string.Empty, null, ShareCallback);
    }

    public void ShareRoomToFacebook(string code)
    {
        string refLink = "https://play.google.com/store/apps/details?id=com.ixtelor.oonofriendsparty";
        // Same link, with the room code placed in the description text.
        FB.ShareLink(new System.Uri(refLink), "Join with me!", "I'm in room " + code + ", join with me now!", null, ShareCallback);
    }

	/// <summary>
	/// Which external action led to the app pausing: 0 none, 1 share, 2 rating. OnApplicationPause
	/// reads it and resets it to 0.
	/// </summary>
	private int pauseBy;
	/// <summary>
	/// Each call sets pauseBy, so every share followed by a return to the app pays the resume
	/// bonus.
	/// </summary>
	public void ShareGooglePlus()
	{
        string refLink = "https://plus.google.com/share?url=https%3A//play.google.com/store/apps/details?id=com.ixtelor.oonofriendsparty";
        pauseBy = 1;
		PlayerPrefs.SetInt("GooglePlus", 1);
		Application.OpenURL(refLink);
	}

	/// <summary>
	/// Works only once: after the "Rated" pref is set, later calls return before opening the page
	/// or setting pauseBy.
	/// </summary>
	public void Rate()
	{
        string refLink = "https://play.google.com/store/apps/details?id=com.ixtelor.oonofriendsparty";
        if (PlayerPrefs.GetInt("Rated", 0) == 1)
            return;
        pauseBy = 2;
        PlayerPrefs.SetInt("Rated", 1);
        Application.OpenURL(refLink);
        // Rechecks gifts after the rating flag changes.
        GiftManager.Instance.CheckNumberofGift();
    }

    #region list
    /// <summary>
    /// Content transforms cached in Start. Child i of each list matches index i of its
    /// ResourcesManager array, and avatarList may end with the extra picture cell.
    /// </summary>
    Transform avatarList;
    Transform unoList;
    Transform deskList;
    Transform backgroundList;
    Transform chatList;
    Transform effectList;
    #endregion
}
