// The scene, built in code as the engine would load it: one object for each manager and popup with
// the children that its script looks up, its serialized fields set and its buttons wired. No scene
// files; the art is blank placeholders; the values are the scene's own.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Creates every object the game scripts expect. The helpers below each make one GameObject,
/// optionally with one component, under a given parent.
/// </summary>
public static class Scene
{
    /// <summary>
    /// A null parent makes a root object. An object made inactive stays out of Program's Find and
    /// Show until something activates it.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local position, rotation and scale
        // instead of its world ones.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Returns the new component; its object is reachable through .gameObject, which most callers
    /// below use.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A null onClick adds no listener. The prefab rows and some popup buttons below get their
    /// handlers elsewhere, if they get any.
    /// </summary>
    static Button Tap(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Each sprite is a blank 64 by 64 texture pivoted at its bottom-left corner. Its name is the
    /// text Program.Show prints between angle brackets.
    /// </summary>
    static Sprite Art(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0, 0));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Icons are named by kind and index: Items("deck", 0, 200, 500) gives deck0 costing 0, deck1
    /// costing 200 and deck2 costing 500.
    /// </summary>
    static ResourcesManager.Item[] Items(string kind, params int[] costs)
    {
        return costs.Select((cost, i) => new ResourcesManager.Item { icon = Art(kind + i), cost = cost }).ToArray();
    }

    /// <summary>A popup's object with its component, its panel (the first child, hidden) and the panel's board.</summary>
    static T Popup<T>(string name, out Transform board) where T : Component, new()
    {
        // The popup is a root object. Scripts such as AlertManager take its child 0, the Panel, as
        // the part they show and hide.
        T popup = Add<T>(name, null);
        // The Panel is created inactive, so the popup starts hidden, while the Board inside it is
        // active and shows as soon as the Panel does.
        board = Make("Board", Make("Panel", popup.transform, false).transform).transform;
        return popup;
    }

    /// <summary>
    /// The lookup covers non-public instance fields declared on the runtime type. A name that
    /// matches no such field leaves f null, and SetValue then throws.
    /// </summary>
    public static void SetPrivate(object target, string field, object value)
    {
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
        // Enum fields take a plain number, converted with Enum.ToObject; SetPrivate(fitter,
        // "horizontalFit", 3) stores the member whose value is 3.
        f.SetValue(target, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, value) : value);
    }

    /// <summary>
    /// Returns the Content child, which becomes the ScrollRect's content; the ScrollRect itself
    /// goes out through scroll.
    /// </summary>
    static Transform ScrollContent(string name, Transform parent, out ScrollRect scroll)
    {
        scroll = Add<ScrollRect>(name, parent);
        scroll.content = (RectTransform)Make("Content", scroll.transform).transform;
        return scroll.content;
    }

    /// <summary>
    /// BuildObjects is passed to Engine.Load rather than called here, so the engine decides when
    /// the objects are created.
    /// </summary>
    public static void Build()
    {
        Engine.Load(BuildObjects);
    }

    static void BuildObjects()
    {
        // Templates are kept under this inactive root, so they never count as visible to Find or
        // Show.
        Transform prefabs = Make("Prefabs", null, false).transform;

        // One root AudioSource per tag, each tagged with its own name.
        foreach (string tag in new[] { "Music", "Sound", "CloseSound", "CoinSound", "MessageSound" })
            Add<AudioSource>(tag, null).gameObject.tag = tag;

        ResourcesManager res = Add<ResourcesManager>("Resources", null);
        // Rewards for a win in a two-, three- and four-player game, then the safe, standard and
        // high-roller bets. The OnlineBet popup has a Bet and a Win label for each of these bets.
        res.twoWinCoin = 100; res.threeWinCoin = 150; res.fourWinCoin = 200;
        res.safeBetValue = 50; res.standardValue = 200; res.highRollerValue = 1000;
        res.adsReward = 20; res.fbConnectReward = 100; res.maxDailyAds = 5; res.showComputerAdsBy = 60;
        // Seven daily reward amounts, one for each day of a week.
        res.dailyRewardCoins = new[] { 10, 20, 30, 40, 50, 60, 100 };
        // There are five achievement thresholds and five star thresholds. They match the five
        // achievement sprites below and the five star images on the profile.
        res.achievementLevelValues = new[] { 0, 5, 20, 50, 100 };
        res.starLevelValues = new[] { 0, 500, 2000, 10000, 50000 };
        // The DATABASE_URL environment variable takes precedence. When it is not set, a
        // database.json file under the app's persistent data path is used.
        res.databaseUrl = Environment.GetEnvironmentVariable("DATABASE_URL") ?? Path.Combine(Application.persistentDataPath, "database.json");
        res.playerDefaultAvatar = Art("avatar-default");
        res.fbAvatar = Art("avatar-facebook");
        res.achievements = Enumerable.Range(1, 5).Select(i => Art("achievement" + i)).ToArray();
        // In every catalogue the first entry costs 0.
        res.defaultAvatars = Items("avatar", 0, 0, 100, 300);
        res.cardDecks = Items("deck", 0, 200, 500);
        res.desks = Items("desk", 0, 150, 400);
        res.backgrounds = Items("background", 0, 100, 300);
        res.chats = Items("chat", 0, 100);
        res.effects = Items("effect", 0, 100);

        SpriteRenderer background = Add<SpriteRenderer>("Background", null);
        background.gameObject.tag = "Background";
        // The scene starts on the first background, the sprite named background0.
        background.sprite = res.backgrounds[0].icon;

        Add<Immortal>("Immortal", null);
        Add<OnlineController>("OnlineController", null);
        // The title is its own root object and is handed to Home, so it is not part of Home's
        // canvas.
        GameObject title = Label("Title", null, "Card Party").gameObject;

        // Home
        HomeManager home = Add<HomeManager>("Home", null);
        // A Canvas on Home lets the whole screen be hidden at once: disabling it makes every child
        // invisible to Find and Show.
        home.gameObject.AddComponent<Canvas>();
        Transform h = home.transform;
        home.title = title;
        home.backgroundRenderer = background;
        home.avatarImage = Add<Image>("Avatar", h);
        home.playernameText = Label("Name", h);
        home.coinText = Label("Coins", h);
        home.versionText = Label("Version", h, "v1.0");
        // Each of the four buttons is wired to the opposite action: SoundOn calls home.SoundOff
        // and SoundOff calls home.SoundOn, and the music pair works the same way.
        home.soundOnButton = Tap("SoundOn", h, home.SoundOff).gameObject;
        home.soundOffButton = Tap("SoundOff", h, home.SoundOn).gameObject;
        home.musicOnButton = Tap("MusicOn", h, home.MusicOff).gameObject;
        home.musicOffButton = Tap("MusicOff", h, home.MusicOn).gameObject;
        Tap("PlayComputer", h, home.PlayComputer);
        Tap("Multiplayer", h, home.ShowSelectPlayerPopup);
        Tap("PrivateRoom", h, home.ShowPrivateRoomPopup);
        Tap("Profile", h, home.ShowProfile);
        Tap("Friends", h, home.ShowFriends);
        Tap("Rank", h, home.ShowRank);
        Tap("Gift", h, home.ShowGift);
        // The gift count label sits inside a GiftBadge object, at the path Home/GiftBadge/Number.
        home.numberOfGift = Label("Number", Make("GiftBadge", h).transform);
        Tap("Shop", h, home.ShowShop);
        // The reward label is a child of the FreeCoin button, so its path is Home/FreeCoin/Reward.
        home.freecoinRewardText = Label("Reward", Tap("FreeCoin", h, home.FreeCoin).transform);
        Tap("Help", h, home.Help);
        Tap("Events", h, home.Events);
        // The lambda looks up RatePopup.Instance only when the button is clicked. The RatePopup
        // object is created further down this method.
        Tap("Rate", h, () => RatePopup.Instance.Show());
        // The effect and its two children all start inactive.
        home.coinFx = Make("CoinFx", h, false);
        Make("Coins", home.coinFx.transform, false);
        Make("Burst", home.coinFx.transform, false);

        // First launch
        GameObject welcome = Make("Welcome", null);
        // The Canvas is disabled, so Welcome's message and buttons stay invisible to Find and Show
        // even though the object is active.
        welcome.AddComponent<Canvas>().enabled = false;
        FirsttimeCanvas firstTime = welcome.AddComponent<FirsttimeCanvas>();
        Label("Message", welcome.transform, "Welcome! Take 50 coins to start.");
        Tap("Continue", welcome.transform, firstTime.Continue);
        Tap("LoginFacebook", welcome.transform, firstTime.LoginFacebook);

        // Profile and customisation
        ProfileManager profile = Add<ProfileManager>("Profile", null);
        // Everything on the profile screen hangs from this inactive Panel.
        Transform p = Make("Panel", profile.transform, false).transform;
        profile.avatarImage = Add<Image>("Avatar", p);
        profile.editAvatarButton = Tap("EditAvatar", p, profile.EditAvatar);
        // This is the field the type command edits, at Profile/Panel/Name. Its onEndEdit listener
        // passes the new name to profile.OnEndEdit.
        profile.playernameText = Add<InputField>("Name", p);
        profile.playernameText.onEndEdit.AddListener(profile.OnEndEdit);
        profile.editNameButton = Tap("EditName", p, profile.EditName);
        profile.fbLoginButton = Tap("LoginFacebook", p, profile.LoginFacebook).gameObject;
        profile.fbLogoutButton = Tap("LogoutFacebook", p, profile.LogoutFacebook).gameObject;
        // The reward label hangs under the login button and hides along with it.
        profile.fbconnectRewardText = Label("Reward", profile.fbLoginButton.transform);
        profile.coinText = Label("Coins", p);
        profile.gamewonText = Label("GamesWon", p);
        profile.starText = Label("Stars", p);
        // Five images named Star1 to Star5.
        profile.starsImage = Enumerable.Range(1, 5).Select(i => Add<Image>("Star" + i, p)).ToArray();
        profile.achieText = Label("Achievement", p);
        profile.achieImage = Add<Image>("AchievementIcon", p);
        profile.timedayText = Label("TimeToday", p);
        profile.timetotalText = Label("TimeTotal", p);
        profile.backgroundImage = Add<Image>("BackgroundImage", p);
        Tap("ShareFacebook", p, profile.ShareFacebook);
        Tap("ShareGooglePlus", p, profile.ShareGooglePlus);
        Tap("Rate", p, profile.Rate);
        Tap("Ads", p, profile.Ads);
        Tap("Shop", p, profile.ShowShop);
        Tap("CustomBoard", p, profile.CustomBoard);
        // Three buttons are named Close in the profile, one under each of Panel, AvatarView and
        // Customise. Their paths differ by parent, so none gets a # number.
        Tap("Close", p, profile.Hide);
        profile.avatarView = Make("AvatarView", p, false);
        // The same variable receives each ScrollRect in turn. After each call only what is stored
        // from it is kept.
        ScrollRect scroll;
        ScrollContent("Scroll", profile.avatarView.transform, out scroll);
        Tap("Close", profile.avatarView.transform, profile.HideAvatarView);
        // The customisation board is the object named Customise and starts inactive.
        profile.board = Make("Customise", p, false);
        Transform board = profile.board.transform;
        profile.unoButton = Tap("Decks", board, profile.CustomUno);
        profile.deskButton = Tap("Desks", board, profile.CustomDesk);
        profile.backgroundButton = Tap("Backgrounds", board, profile.CustomBackground);
        profile.chatButton = Tap("Chats", board, profile.CustomChat);
        profile.effectButton = Tap("Effects", board, profile.CustomEffect);
        ScrollContent("DeckView", board, out scroll); profile.unoView = scroll.gameObject;
        ScrollContent("DeskView", board, out scroll); profile.deskView = scroll.gameObject;
        ScrollContent("BackgroundView", board, out scroll); profile.backgroundView = scroll.gameObject;
        ScrollContent("ChatView", board, out scroll); profile.chatView = scroll.gameObject;
        ScrollContent("EffectView", board, out scroll); profile.effectView = scroll.gameObject;
        Tap("Close", board, profile.HideBoard);
        // This item template is an Icon button with an Image and a hidden Chosen label. The Icon
        // also holds a Lock button carrying a Cost label. None of these buttons gets a listener
        // here.
        profile.item = Make("Item", prefabs);
        Button icon = Tap("Icon", profile.item.transform, null);
        icon.gameObject.AddComponent<Image>();
        Label("Chosen", icon.transform, "chosen").gameObject.SetActive(false);
        Label("Cost", Tap("Lock", icon.transform, null).transform);

        // Friends
        FriendsManager friends = Add<FriendsManager>("Friends", null);
        // The friends list and the friend profile hang from this inactive Panel.
        Transform f = Make("Panel", friends.transform, false).transform;
        friends.friendList = Make("List", f).transform;
        Tap("Close", f, friends.Hide);
        friends.profilePanel = Make("FriendProfile", f, false);
        Transform fp = friends.profilePanel.transform;
        friends.achieText = Label("Achievement", fp);
        friends.gamewonText = Label("GamesWon", fp);
        friends.starText = Label("Stars", fp);
        friends.totaltimeText = Label("TimeTotal", fp);
        friends.statusText = Label("Status", fp);
        // The error label keeps its fixed text, and its object is stored rather than the Text
        // component.
        friends.errorText = Label("Error", fp, "The profile could not be loaded.").gameObject;
        Tap("Close", fp, friends.CloseFriendProfile);
        // Each friend row holds a Number label, a FriendButton with a Name label and a
        // RemoveButton, all without listeners here.
        friends.friendItemPref = Make("FriendRow", prefabs);
        Label("Number", friends.friendItemPref.transform);
        Label("Name", Tap("FriendButton", friends.friendItemPref.transform, null).transform);
        Tap("RemoveButton", friends.friendItemPref.transform, null);

        // b is reused: each Popup call below overwrites it with that popup's Board.
        Transform b;
        FriendFuncPopup friendFunc = Popup<FriendFuncPopup>("FriendFunc", out b);
        // Add and View get no listener here.
        friendFunc.addButton = Tap("Add", b, null);
        friendFunc.viewButton = Tap("View", b, null);
        Tap("Close", b, friendFunc.Hide);

        // Gifts
        GiftManager gift = Popup<GiftManager>("Gift", out b);
        // Each gift button carries its own Reward label as a child. Daily also carries a Time
        // label.
        gift.fbButton = Tap("LoginFacebook", b, gift.LoginFacebook);
        gift.fbCoinText = Label("Reward", gift.fbButton.transform);
        gift.dailyButton = Tap("Daily", b, gift.GetDaily);
        gift.dailyCoinText = Label("Reward", gift.dailyButton.transform);
        gift.dailyTimeText = Label("Time", gift.dailyButton.transform);
        gift.videoButton = Tap("FreeCoins", b, gift.WatchAds);
        gift.videoCoinText = Label("Reward", gift.videoButton.transform);
        gift.rateButton = Tap("Rate", b, gift.Rate);
        gift.rateCoinText = Label("Reward", gift.rateButton.transform);
        Tap("Close", b, gift.Hide);

        // Leaderboards
        RankPopup rank = Popup<RankPopup>("Rank", out b);
        rank.coinButton = Tap("Coins", b, rank.ShowCoinRank);
        rank.winButton = Tap("Wins", b, rank.ShowWinnerRank);
        // A Content object sits under a Viewport in each ScrollRect, giving paths such as
        // Rank/Panel/Board/CoinBoard/Viewport/Content.
        rank.coinList = Make("Content", Make("Viewport", Add<ScrollRect>("CoinBoard", b).transform).transform).transform;
        rank.winList = Make("Content", Make("Viewport", Add<ScrollRect>("WinBoard", b).transform).transform).transform;
        rank.waitingImage = Label("Waiting", b, "Loading...").transform;
        Tap("Close", b, rank.Hide);
        // This leaderboard row template is a button with Place, Name, Score and Uid labels.
        rank.rankItemPref = Tap("RankRow", prefabs, null).gameObject;
        foreach (string column in new[] { "Place", "Name", "Score", "Uid" }) Label(column, rank.rankItemPref.transform);

        // Popups
        HelpPopup help = Popup<HelpPopup>("Help", out b);
        Label("Text", b, "Match the top card by colour or by number or symbol; a wild matches all. Call when you have two cards left.");
        Tap("Close", b, help.Hide);

        EventsPopup events = Popup<EventsPopup>("Events", out b);
        // The ScrollRect goes straight into events.eventView, and the Log label is put in its
        // content.
        ScrollContent("Scroll", b, out events.eventView);
        events.descText = Label("Log", events.eventView.content, "Events");
        Tap("Close", b, events.Hide);

        RatePopup rate = Popup<RatePopup>("RatePopup", out b);
        Label("Text", b, "Do you like the game? Rate it!");
        Tap("Rate", b, rate.Rate);
        Tap("Later", b, rate.Hide);

        BetPopup bet = Popup<BetPopup>("Bet", out b);
        // The buttons are named after their values: Bet0, Bet50, Bet200 and Bet1000, which call
        // Bet with indices 0 to 3.
        bet.betValues = new[] { 0, 50, 200, 1000 };
        for (int i = 0; i < bet.betValues.Length; i++)
        {
            // Each pass copies i, so every lambda gets its own index. Capturing i itself would
            // give every button the value 4 once the loop ends.
            int index = i;
            Tap("Bet" + bet.betValues[i], b, () => bet.Bet(index));
        }
        Tap("Close", b, bet.Hide);

        ConfirmBetPopup confirm = Popup<ConfirmBetPopup>("ConfirmBet", out b);
        confirm.descText = Label("Description", b);
        Tap("Confirm", b, confirm.Confirm);
        Tap("Cancel", b, confirm.Hide);

        OnlineBetPopup onlineBet = Popup<OnlineBetPopup>("OnlineBet", out b);
        Tap("Tournament", b, onlineBet.PlayTournament);
        Transform safe = Tap("Safe", b, onlineBet.PlaySafe).transform;
        onlineBet.safeBetText = Label("Bet", safe); onlineBet.safeWinText = Label("Win", safe);
        Transform standard = Tap("Standard", b, onlineBet.Playstandard).transform;
        onlineBet.standardBetText = Label("Bet", standard); onlineBet.standardWinText = Label("Win", standard);
        Transform high = Tap("HighRoller", b, onlineBet.PlayHighRoller).transform;
        onlineBet.highBetText = Label("Bet", high); onlineBet.highWinText = Label("Win", high);
        Tap("Close", b, onlineBet.Hide);

        PrivateRoomPopup privateRoom = Popup<PrivateRoomPopup>("PrivateRoom", out b);
        Tap("Create", b, privateRoom.CreateRoom);
        Tap("Join", b, privateRoom.JoinRoom);
        Tap("Close", b, privateRoom.Hide);

        SelectPlayerPopup select = Popup<SelectPlayerPopup>("SelectPlayer", out b);
        for (int n = 2; n <= 4; n++)
        {
            // The same copy keeps Players2, Players3 and Players4 calling Select with 2, 3 and 4.
            int players = n;
            Tap("Players" + n, b, () => select.Select(players));
        }
        Tap("Close", b, select.Hide);

        JoinPrivateRoomPopup join = Popup<JoinPrivateRoomPopup>("JoinRoom", out b);
        join.codeInput = Add<InputField>("Code", b);
        Tap("Join", b, join.Join);
        Tap("Close", b, join.Hide);

        ShopPopup shop = Popup<ShopPopup>("Shop", out b);
        Label("Text", Make("Coins", b).transform, "Coin packs");
        Label("Text", Make("Items", b).transform, "Item packs");
        // This Close goes on the Panel, child 0, rather than on the Board, so its path is
        // Shop/Panel/Close.
        Tap("Close", shop.transform.GetChild(0), shop.Hide);

        RewardPopup reward = Popup<RewardPopup>("Reward", out b);
        reward.descText = Label("Message", b);
        Tap("Close", b, reward.Hide);

        AlertManager alert = Popup<AlertManager>("Alert", out b);
        // The fitter sits on the Alert board. Its private fit modes are set by number, with a
        // padding of 40 by 20 and a minimum size of 300 by 0.
        ChildSizeFitter fitter = b.gameObject.AddComponent<ChildSizeFitter>();
        SetPrivate(fitter, "horizontalFit", 3);
        SetPrivate(fitter, "verticalFit", 2);
        SetPrivate(fitter, "offset", new Vector2(40, 20));
        SetPrivate(fitter, "minSize", new Vector2(300, 0));
        alert.messageText = Label("Message", b);
        ((RectTransform)alert.messageText.transform).sizeDelta = new Vector2(200, 40);

        // The table; the quit popup comes first, so it sees the back key before the table opens it.
        QuitGamePopup quit = Popup<QuitGamePopup>("QuitGame", out b);
        Tap("Quit", b, quit.Quit);
        Tap("Resume", b, quit.Resume);

        GameOverManager over = Add<GameOverManager>("GameOver", null);
        over.gameObject.AddComponent<Canvas>();
        Transform o = over.transform;
        over.winnerImage = Label("Winner", o, "You win!").gameObject;
        over.loseImage = Label("Lose", o, "You lose").gameObject;
        over.firstwinner = Make("FirstWinner", o);
        over.firstWinnerAvatar = Add<Image>("Avatar", over.firstwinner.transform);
        Label("Name", over.firstwinner.transform, "You");
        over.firstwinnerFx = Make("FirstWinnerFx", o, false);
        over.first = Make("First", o);
        over.firstAvatar = Add<Image>("Avatar", over.first.transform);
        over.firstName = Label("Name", over.first.transform);
        GameObject[] places = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Second, Third and Fourth are stacked 100 apart below the first place, at y values
            // -100, -200 and -300.
            places[i] = Make(new[] { "Second", "Third", "Fourth" }[i], o);
            ((RectTransform)places[i].transform).anchoredPosition = new Vector2(0, -100 * (i + 1));
        }
        // Places 0 to 2 of the array are the second to fourth finishers.
        over.second = places[0]; over.third = places[1]; over.fourth = places[2];
        over.secondAvatar = Add<Image>("Avatar", over.second.transform); over.secondName = Label("Name", over.second.transform);
        over.thirdAvatar = Add<Image>("Avatar", over.third.transform); over.thirdName = Label("Name", over.third.transform);
        over.fourthAvatar = Add<Image>("Avatar", over.fourth.transform); over.fourthName = Label("Name", over.fourth.transform);
        over.secondFx = Make("SecondFx", o, false);
        over.thirdFx = Make("ThirdFx", o, false);
        // The field is named fourFx, while its object is named FourthFx.
        over.fourFx = Make("FourthFx", o, false);
        over.continueButton = Tap("Continue", o, over.Continue).gameObject;

        WaitingPopup waiting = Popup<WaitingPopup>("Waiting", out b);
        waiting.messageText = Label("Message", b);
        waiting.shareButton = Tap("Share", b, waiting.Share).gameObject;

        GameManager game = Add<GameManager>("Table", null);
        game.gameObject.AddComponent<Canvas>();
        Transform t = game.transform;
        // b still holds the Waiting popup's Board here, so this Close is Waiting/Panel/Board/Close
        // and it calls game.Quit.
        Tap("Close", b, game.Quit);
        game.statusText = Label("Status", t);
        // Seat i gets PlayerAlign value i, so the order of these names sets which seat is Player,
        // Left, Top and Right.
        string[] seats = { "Player", "Left", "Top", "Right" };
        game.players = new Player[4];
        game.playerNameTexts = new Text[4];
        Transform[] roots = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            game.players[i] = Add<Player>(seats[i], t);
            game.players[i].playerAlign = (Player.PlayerAlign)i;
            game.playerNameTexts[i] = Label("Name", game.players[i].transform);
            roots[i] = Make(seats[i] + "Cards", t).transform;
        }
        // Hand positions in world space: Left at x 100, Right at x 1180, Top at y 600 and the
        // player at y 80. The pile further down sits at 640, 360.
        roots[1].position = new Vector3(100, 300, 0); roots[2].position = new Vector3(560, 600, 0); roots[3].position = new Vector3(1180, 300, 0); roots[0].position = new Vector3(560, 80, 0);
        game.playerCardRoot = roots[0]; game.leftplayerCardRoot = roots[1]; game.topplayerCardRoot = roots[2]; game.rightplayerCardRoot = roots[3];
        game.unoButton = Tap("Uno", t, game.CallUno).gameObject;
        game.wildColorBoard = Make("WildColors", t);
        Tap("Red", game.wildColorBoard.transform, game.WildChooseRed);
        Tap("Yellow", game.wildColorBoard.transform, game.WildChooseYellow);
        Tap("Green", game.wildColorBoard.transform, game.WildChooseGreen);
        Tap("Blue", game.wildColorBoard.transform, game.WildChooseBlue);

        CardManager cards = Add<CardManager>("CardManager", null);
        // The deck's cards sit in a Cards child of the Deck button, Table/Deck/Cards, and clicking
        // the Deck calls game.TakeCard.
        cards.deckRoot = Make("Cards", Tap("Deck", t, game.TakeCard).transform).transform;
        cards.pileRoot = Make("Pile", t).transform;
        cards.pileRoot.position = new Vector3(640, 360, 0);
        // The card template sits under the inactive Prefabs root. CardManager.MakeCard
        // instantiates it once for each card in NewDeck.
        UnoCard card = Add<UnoCard>("Card", prefabs);
        card.button = card.gameObject.AddComponent<Button>();
        card.button.onClick.AddListener(card.OnClick);
        cards.cardPrefab = card.gameObject;
    }
}
