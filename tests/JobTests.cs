using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnoCard.CardColor;
using static UnoCard.CardType;

/// <summary>One test for each job of the design, run through the start's scene and commands.</summary>
public class JobTests : SceneTest
{
    [Fact]
    public void Launch_ShowsGuestCoinsAndBadge_WelcomeOnlyTheFirstTime()
    {
        Launch();
        Assert.Equal("Guest-" + Uid, Text("Home/Name"));
        Assert.Equal("0", Text("Home/Coins"));
        // Before the welcome gift is taken the badge counts 4, and Continue adds 50 coins to the
        // starting 0.
        Assert.Equal("4", Text("Home/GiftBadge/Number"));
        Do("click Welcome/Continue", "wait 2");
        Assert.Equal("50", Text("Home/Coins"));

        // After a relaunch the welcome popup must stay closed, and both the guest name and the 50
        // coins must come back from storage.
        Relaunch();
        Assert.False(Shown("Welcome/Continue"));
        Assert.Equal("Guest-" + Uid, Text("Home/Name"));
        Assert.Equal("50", Text("Home/Coins"));
    }

    [Fact]
    public void SoundAndMusic_TurnedOff_StayOffAcrossLaunches()
    {
        Launch();
        // Clicking each On button turns that sound off. The relaunch then checks that both choices
        // were kept and that both tagged audio sources start muted.
        Do("click Home/SoundOn", "click Home/MusicOn");
        Relaunch();
        Assert.True(Shown("Home/SoundOff") && Shown("Home/MusicOff"));
        Assert.False(Shown("Home/SoundOn"));
        Assert.True(GameObject.FindGameObjectWithTag("Sound").GetComponent<AudioSource>().mute);
        Assert.True(GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void PlayComputer_BetConfirmed_SeatsFourAndTakesTheBet()
    {
        Launch();
        PlayerPrefs.SetInt(GameManager.COIN, 100);
        // With 100 coins a 200 bet can't be covered, so the shop's coin board is expected instead
        // of the confirm popup.
        Do("click Home/PlayComputer", "click Bet/Panel/Board/Bet200");
        Assert.True(Shown("Shop/Panel/Board/Coins"));
        Do("click Shop/Panel/Close", "click Home/PlayComputer", "click Bet/Panel/Board/Bet50");
        // The confirm text for a 50 bet promises 100, twice the bet.
        Assert.Contains("receive <color=yellow>100</color>", Text("ConfirmBet/Panel/Board/Description"));
        Do("click ConfirmBet/Panel/Board/Cancel");
        Assert.True(Shown("Home/PlayComputer"));

        // Confirming takes the bet, 100 - 50 = 50 coins, and every player is expected to hold 7
        // cards, with the left, top and right seats named Alice, Bob and Carol.
        Do("click Home/PlayComputer", "click Bet/Panel/Board/Bet50", "click ConfirmBet/Panel/Board/Confirm", "wait 1");
        Assert.Equal(50, Pref(GameManager.COIN));
        Assert.All(GameManager.Instance.players, p => Assert.Equal(7, p.GetCards().Count));
        Assert.Equal(new[] { "Alice", "Bob", "Carol" }, new[] { "Left", "Top", "Right" }.Select(s => Text("Table/" + s + "/Name")));
        // Program.Show lists the left seat's seven cards as a single button line, marked x7.
        Assert.Contains("Table/LeftCards/Card [button] x7", Program.Show());
        Assert.True(Me.CanMove());
    }

    [Fact]
    public void Table_DeckTapAndPlayableCardTap_ThenAComputerSeatPlays()
    {
        Launch();
        // StartGame, Top and Deal set the pile and the hands directly. With RED 5 on the pile,
        // neither BLUE 2 nor GREEN 3 shares its colour or number, so one needed card is expected,
        // and tapping the deck brings the hand to 3.
        StartGame(0);
        Top(RED, FIVE);
        Deal(Me, Card(BLUE, TWO), Card(GREEN, THREE));
        Do("wait 0.3");
        Assert.Equal(1, GameManager.Instance.nNeedCard);
        Do("click Table/Deck");
        Assert.Equal(3, Me.GetCards().Count);

        TurnTo(Me);
        Top(RED, FIVE);
        Deal(Me, Card(RED, SEVEN), Card(BLUE, TWO), Card(BLUE, THREE));
        Deal(Seat(Player.PlayerAlign.LEFT), Card(RED, THREE), Card(GREEN, ONE), Card(GREEN, TWO));
        Do("wait 0.1");
        // While RED 7 can be played, BLUE 2 is shown as a disabled button, and clicking it leaves
        // the hand at 3.
        Assert.Contains("Table/PlayerCards/BLUE 2 [button, off]", Program.Show());
        Do("click Table/PlayerCards/BLUE 2");
        Assert.Equal(3, Me.GetCards().Count);
        Do("click Table/PlayerCards/RED 7");
        Assert.True(Shown("Table/Pile/RED 7"));
        Assert.True(Seat(Player.PlayerAlign.LEFT).CanMove());
        // After 1.2 seconds the left computer seat is expected to have played RED 3, its only red
        // card, leaving it 2 cards.
        Do("wait 1.2");
        Assert.True(Shown("Table/Pile/RED 3"));
        Assert.Equal(2, Seat(Player.PlayerAlign.LEFT).GetCards().Count);
        // The total game time kept in prefs must by now have passed one second.
        Assert.True(PlayerPrefs.GetFloat(GameManager.GAMETIMETOTAL) > 1);
    }

    [Fact]
    public void GameOver_WinnerPaidTwiceTheBet_WinCounted_BackKeyQuitPopup()
    {
        Launch();
        // This game starts with 100 coins and a 50 bet, and the player holds a single card. The
        // 150 after Continue is 100 - 50 + 100, the winner being paid twice the bet.
        StartGame(100, "Bet50");
        Top(RED, FIVE);
        Deal(Me, Card(RED, SEVEN));
        Do("click Table/PlayerCards/RED 7", "wait 1.5");
        Assert.True(Shown("GameOver/Winner"));
        Assert.Equal(1, Pref(GameManager.GAMEWON));
        Do("click GameOver/Continue", "wait 3");
        Assert.Equal(150, Pref(GameManager.COIN));
        Assert.Equal("150", Text("Home/Coins"));
        // The win is also written to the database: a single row under wins, and the user record's
        // gamewon count.
        Assert.Equal(1, (int)Db["wins"].AsObject().Single().Value["win"]);
        Assert.Equal(1, (int)Db["users"][Uid]["gamewon"]);

        StartGame(150);
        // Escape during a game opens the quit popup. Resume closes it, while Quit returns home
        // with the table gone.
        Do("key escape");
        Assert.True(Shown("QuitGame/Panel/Board/Resume"));
        Do("click QuitGame/Panel/Board/Resume", "wait 1");
        Assert.False(Shown("QuitGame/Panel"));
        Do("key escape", "click QuitGame/Panel/Board/Quit", "wait 1");
        Assert.True(Shown("Home/PlayComputer"));
        Assert.False(Shown("Table/Deck"));
    }

    [Fact]
    public void Profile_ShowsStats_EditsName_SecretNamesToggleModes()
    {
        Launch();
        // 3700 seconds today shows as 1 hours 1 minutes: 3700 / 3600 gives 1 hour, and the 100
        // seconds left give 1 minute.
        PlayerPrefs.SetFloat(GameManager.GAMETIMEDAY, 3700);
        PlayerPrefs.SetInt(GameManager.GAMEWON, 6);
        Do("click Home/Profile");
        Assert.Equal("Guest-" + Uid, Program.Find("Profile/Panel/Name").GetComponent<InputField>().text);
        Assert.Equal("6", Text("Profile/Panel/GamesWon"));
        Assert.Equal("1 hours 1 minutes", Text("Profile/Panel/TimeToday"));
        Assert.Equal("Wood", Text("Profile/Panel/Achievement"));

        // Typing a name updates both the home label and the database username.
        Do("type Profile/Panel/Name Zed");
        Assert.Equal("Zed", HomeManager.Instance.playernameText.text);
        Assert.Equal("Zed", (string)Db["users"][Uid]["username"]);

        // Neither rock on nor robin   hood is kept as the name: the first turns the home name
        // magenta and the second turns it red. After the relaunch the name is still Zed and the
        // red colour is kept.
        Do("type Profile/Panel/Name rock on");
        Assert.Equal(Color.magenta, HomeManager.Instance.playernameText.color);
        Do("type Profile/Panel/Name robin   hood");
        Relaunch();
        Assert.Equal(Color.red, HomeManager.Instance.playernameText.color);
        Assert.Equal("Zed", Text("Home/Name"));
    }

    [Fact]
    public void Customise_LockedItem_ShopWhenShort_BoughtAndAppliedWithCoins()
    {
        Launch();
        string item = "Profile/Panel/Customise/BackgroundView/Content/Item(Clone)#2/Icon";
        // With 0 coins the lock on this background opens the shop's item board, and the background
        // style stays 0.
        Do("click Home/Profile", "click Profile/Panel/CustomBoard", "click Profile/Panel/Customise/Backgrounds", "click " + item + "/Lock");
        Assert.True(Shown("Shop/Panel/Board/Items"));
        Assert.Equal(0, Pref(GameManager.BACKGROUNDSTYLE));

        PlayerPrefs.SetInt(GameManager.COIN, 150);
        // With 150 coins the same lock buys the item, leaving 150 - 100 = 50 coins. It sets the
        // unlock flag BACKGROUNDUNLOCK + 1 to 1, marks the item chosen and switches the background
        // sprite to background1.
        Do("click Shop/Panel/Close", "click Home/Profile", "click Profile/Panel/CustomBoard", "click Profile/Panel/Customise/Backgrounds", "click " + item + "/Lock");
        Assert.Equal(50, Pref(GameManager.COIN));
        Assert.Equal(1, Pref(GameManager.BACKGROUNDUNLOCK + 1));
        Assert.True(Shown(item + "/Chosen"));
        Assert.False(Shown(item + "/Lock"));
        Assert.Equal("background1", GameObject.FindGameObjectWithTag("Background").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Facebook_LoginRewardsOnceAndClosesWelcome_LogoutAndShare()
    {
        // These settings supply the Facebook user that the login is then expected to report.
        Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "fb42");
        Environment.SetEnvironmentVariable("FACEBOOK_USER_NAME", "Fay Book");
        Launch();
        Do("click Welcome/LoginFacebook", "wait 3");
        Assert.Equal("fb42", PlayerPrefs.GetString(GameManager.PLAYERFBID));
        Assert.Equal("Fay Book", Text("Home/Name"));
        // The login is expected to pay 150 coins, close the welcome popup, set AVATAR to -1 and
        // write player_avatar.png to the data folder.
        Assert.Equal(150, Pref(GameManager.COIN));
        Assert.False(Shown("Welcome/Continue"));
        Assert.Equal(-1, Pref(GameManager.AVATAR));
        Assert.True(File.Exists(Path.Combine(data, "player_avatar.png")));

        Do("click Home/Profile", "click Profile/Panel/LogoutFacebook");
        Assert.Equal(string.Empty, PlayerPrefs.GetString(GameManager.PLAYERFBID));
        // Logging in again after the logout leaves the coins at 150, so the reward is paid only
        // once; sharing prints a Google Play link.
        Do("click Profile/Panel/LoginFacebook");
        Assert.Equal(150, Pref(GameManager.COIN));
        Assert.Contains("Share https://play.google.com/", Printed("click Profile/Panel/ShareFacebook"));
    }

    [Fact]
    public void Gifts_DailyFreeCoinsAndRate_BadgeCountsWhatIsLeft()
    {
        Launch();
        // Coins go from 50 for the welcome to 60 with the daily gift (+10), 80 with the free coins
        // (+20) and 85 with the rating (+5), checked after a pause and resume. The badge then
        // shows 2.
        Do("click Welcome/Continue", "click Home/Gift", "click Gift/Panel/Board/Daily", "wait 3");
        Assert.Equal(60, Pref(GameManager.COIN));
        Assert.Contains("Gift/Panel/Board/Daily [button, off]", Program.Show());
        Do("click Gift/Panel/Board/FreeCoins", "wait 3");
        Assert.Equal(80, Pref(GameManager.COIN));
        Do("click Gift/Panel/Board/Rate", "pause", "resume", "wait 3");
        Assert.Equal(85, Pref(GameManager.COIN));
        Do("click Gift/Panel/Board/Close", "wait 1");
        Assert.Equal("2", Text("Home/GiftBadge/Number"));
        Assert.Equal("85", Text("Home/Coins"));
    }

    [Fact]
    public void Leaderboards_Top50BestFirst_BadAndRepeatedRowsRemoved_RowOpensFriendPopup()
    {
        // Of the four coin rows, -a3 has no uid and -a4 repeats u1 with a lower score. Only Ann at
        // 900 and Ben at 300 are expected to be listed, in that order, and the database should
        // keep only -a1 and -a2.
        WriteDb(@"{""coins"":{""-a1"":{""uid"":""u1"",""coin"":900,""username"":""Ann""},""-a2"":{""uid"":""u2"",""coin"":300,""username"":""Ben""},
            ""-a3"":{""coin"":5000,""username"":""Broken""},""-a4"":{""uid"":""u1"",""coin"":100,""username"":""Ann""}},
            ""wins"":{""-w1"":{""uid"":""u2"",""win"":7,""username"":""Ben""}}}");
        Launch();
        Do("click Home/Rank", "wait 0.5");
        string rows = "Rank/Panel/Board/CoinBoard/Viewport/Content/RankRow(Clone)";
        Assert.Equal(new[] { "Ann", "Ben" }, new[] { "#1", "#2" }.Select(i => Text(rows + i + "/Name")));
        Assert.Equal("900", Text(rows + "#1/Score"));
        Assert.Equal(new[] { "-a1", "-a2" }, Db["coins"].AsObject().Select(p => p.Key).OrderBy(k => k));
        Do("click Rank/Panel/Board/Wins", "wait 0.5");
        Assert.Equal("7", Text("Rank/Panel/Board/WinBoard/Viewport/Content/RankRow(Clone)/Score"));

        // Clicking Ann's row and then Add stores u1 in the first friend slot, FRIENDS_ID0, and
        // logs the event.
        Do("click Rank/Panel/Board/Coins", "wait 0.5", "click " + rows + "#1", "click FriendFunc/Panel/Board/Add");
        Assert.Equal("u1", PlayerPrefs.GetString("FRIENDS_ID0"));
        Assert.EndsWith("Ann is now your friend.", EventsPopup.Instance.descText.text);
    }

    [Fact]
    public void Friends_RemovingTheFirstOfThree_RowsMatchTheirSlots()
    {
        // Only Cy has a user record. Its 7300.5 seconds shows as 2 hours 1 minutes: 7200 seconds
        // give the hours and the remaining 100.5 give the minute.
        WriteDb(@"{""users"":{""c"":{""uid"":""c"",""username"":""Cy"",""achie"":3,""star"":2,""coin"":900,""gamewon"":25,""gametime"":7300.5,
            ""avatar"":0,""fbid"":"""",""online"":1,""coinKey"":"""",""winKey"":""""}}}");
        Launch();
        foreach (var (id, name) in new[] { ("a", "Al"), ("b", "Bo"), ("c", "Cy") }) FriendsManager.Instance.AddFriend(id, name);
        // Removing Al, the first of three friends, is expected to put Cy, the third, in row 1,
        // numbered 1, with Bo staying in row 2.
        Do("click Home/Friends", "click Friends/Panel/List/FriendRow(Clone)#1/RemoveButton", "wait 0.1");
        string rows = "Friends/Panel/List/FriendRow(Clone)";
        Assert.Equal(new[] { "Cy", "Bo" }, new[] { "#1", "#2" }.Select(i => Text(rows + i + "/FriendButton/Name")));
        Assert.Equal("1", Text(rows + "#1/Number"));

        Do("click " + rows + "#1/FriendButton", "wait 0.1");
        Assert.Equal("Silver", Text("Friends/Panel/FriendProfile/Achievement"));
        Assert.Equal("2 hours 1 minutes", Text("Friends/Panel/FriendProfile/TimeTotal"));
        Assert.Equal("Online", Text("Friends/Panel/FriendProfile/Status"));

        // Removing Cy leaves Bo as the only row. Removing Bo through FriendsManager must then
        // clear the list within 0.1 seconds.
        Do("click " + rows + "#1/RemoveButton", "wait 0.1");
        Assert.Equal("Bo", Text(rows + "/FriendButton/Name"));
        Assert.False(FriendsManager.Instance.IsFriend("c"));
        FriendsManager.Instance.RemoveFriend("b");
        Do("wait 0.1");
        Assert.False(Shown(rows + "/FriendButton"));
    }

    [Fact]
    public void PlayerRecord_MadeFirst_ReadBackLater_OnlineFollowsPause()
    {
        Launch();
        // The player record's online flag follows the app: 1 when launched or resumed, and 0 when
        // paused or after a quit.
        Assert.Equal(1, (int)Db["users"][Uid]["online"]);
        Do("pause");
        Assert.Equal(0, (int)Db["users"][Uid]["online"]);
        Do("resume");
        Assert.Equal(1, (int)Db["users"][Uid]["online"]);

        string uid = Uid;
        Engine.Quit();
        Engine.Clear();
        Assert.Equal(0, (int)Db["users"][uid]["online"]);
        // The saved JSON is edited to give the record 777 coins and 25 wins, so the next launch
        // must read both back into prefs. The test expects 25 wins to give achievement 3 and star
        // 2.
        WriteDb(Db.ToJsonString().Replace("\"coin\":0", "\"coin\":777").Replace("\"gamewon\":0", "\"gamewon\":25"));
        Launch();
        Engine.Run(5);
        Assert.Equal(777, Pref(GameManager.COIN));
        Assert.Equal("777", Text("Home/Coins"));
        Assert.Equal(3, Pref(GameManager.GAMEACHIE));
        Assert.Equal(2, Pref(GameManager.GAMESTAR));
        Assert.Equal(1, (int)Db["users"][uid]["online"]);

        // Adding 23 coins updates the single coin leaderboard row: 777 + 23 = 800.
        GameManager.Instance.AddCoin(23, null);
        Assert.Equal(800, (int)Db["coins"].AsObject().Single().Value["coin"]);
    }

    [Fact]
    public void MonthlyReward_LastDayOfTheMonth_TopTenPlayerSeesThePopup()
    {
        // The stored uid me makes the Me row at 300 rank second behind Ann's 900, inside the top
        // ten.
        PlayerPrefs.SetString(GameManager.UID, "me");
        WriteDb(@"{""coins"":{""-a1"":{""uid"":""u1"",""coin"":900,""username"":""Ann""},""-a2"":{""uid"":""me"",""coin"":300,""username"":""Me""}}}");
        DateServer("Sat, 31 Oct 2026 12:00:00 GMT");
        Launch();
        // Frames run with a 10 ms sleep between them, for up to 1000 frames, until the reward
        // popup shows.
        for (int i = 0; i < 1000 && !Shown("Reward/Panel"); i++) { System.Threading.Thread.Sleep(10); Engine.Frame(); }
        Assert.Equal("Congratulations! You are number 2 on the coin leaderboard this month.", Text("Reward/Panel/Board/Message"));
        // The month number of the served date, 10, is expected to be stored.
        Assert.Equal(10, Pref(GameManager.LASTREWARDMONTH));
    }

    [Fact]
    public void Online_ShopWhenShort_WaitsInARoom_MovesSentAndReceived_PrivateRooms()
    {
        Launch();
        Do("click Home/Multiplayer", "click OnlineBet/Panel/Board/Safe");
        Assert.True(Shown("Shop/Panel/Board/Coins"));
        PlayerPrefs.SetInt(GameManager.COIN, 100);
        Do("click Shop/Panel/Close", "click Home/Multiplayer", "click OnlineBet/Panel/Board/HighRoller");
        Assert.True(Shown("Shop/Panel/Board/Coins"));
        Do("click Shop/Panel/Close", "click Home/Multiplayer", "click OnlineBet/Panel/Board/Safe");
        Assert.Equal("Waiting for other player...", Text("Waiting/Panel/Board/Message"));
        Assert.Equal(SelectPlayerPopup.CreateType.SAFE, OnlineController.Instance.joinType);
        Assert.NotNull(PhotonNetwork.room);

        // The game server's part: a second player fills the room.
        PhotonNetwork.room.PlayerCount = PhotonNetwork.room.MaxPlayers = 2;
        // The connect callback is sent inside a frame. After one second the top seat must hold 7
        // cards and the waiting popup must be gone.
        Engine.Frame(() => Engine.SendToAll("OnPhotonPlayerConnected", new PhotonPlayer { ID = 2, IsLocal = false }));
        Do("wait 1");
        Player other = Seat(Player.PlayerAlign.TOP);
        Assert.Equal(7, other.GetCards().Count);
        Assert.False(Shown("Waiting/Panel"));

        Top(RED, FIVE);
        Deal(Me, Card(RED, SEVEN), Card(BLUE, ONE), Card(BLUE, TWO));
        Deal(other, Card(RED, NINE), Card(BLUE, TWO), Card(BLUE, THREE));
        TextWriter old = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try { Do("wait 0.1", "click Table/PlayerCards/RED 7"); }
        finally { Console.SetError(old); }
        Assert.Contains("Photon event 1 raised to room", log.ToString());
        // A move from player 2 is fed straight to OnEventCall. RED 9 is then expected on the pile,
        // and the other hand drops to 2 cards.
        Engine.Frame(() => PhotonNetwork.OnEventCall(GameManager.MOVE_EVENT, new[] { 9, 0 }, 2));
        Assert.True(Shown("Table/Pile/RED 9"));
        Assert.Equal(2, other.GetCards().Count);

        Do("key escape", "click QuitGame/Panel/Board/Quit", "click Home/PrivateRoom", "click PrivateRoom/Panel/Board/Create", "click SelectPlayer/Panel/Board/Players3");
        Assert.StartsWith("Room " + PhotonNetwork.room.Name, Text("Waiting/Panel/Board/Message"));
        // Choosing Players3 sets the private room's MaxPlayers to 3.
        Assert.Equal(3, PhotonNetwork.room.MaxPlayers);
        Assert.Contains("I'm in room " + PhotonNetwork.room.Name, Printed("click Waiting/Panel/Board/Share"));
        Do("click Waiting/Panel/Board/Close", "click Home/PrivateRoom", "click PrivateRoom/Panel/Board/Join", "type JoinRoom/Panel/Board/Code 1234", "click JoinRoom/Panel/Board/Join");
        Assert.Equal("Room not found!", Text("Alert/Panel/Board/Message"));
        Assert.True(Shown("Home/PlayComputer"));
    }

    [Fact]
    public void Popups_HelpEventsRateAndShop_OpenAndClose()
    {
        Launch();
        Do("click Home/Help");
        Assert.True(Shown("Help/Panel/Board/Text"));
        Do("click Help/Panel/Board/Close", "click Home/Events", "wait 1");
        Assert.False(Shown("Help/Panel"));
        Assert.Equal("Events", Text("Events/Panel/Board/Scroll/Content/Log"));
        Do("click Events/Panel/Board/Close", "click Home/Rate");
        Assert.Contains("OpenURL https://play.google.com/", Printed("click RatePopup/Panel/Board/Rate"));
        Assert.Equal(1, Pref("Rated"));
        Do("wait 1", "click Home/Shop");
        Assert.True(Shown("Shop/Panel/Board/Coins"));
        // The shop opened from the profile shows its item board and closes the profile.
        Do("click Shop/Panel/Close", "click Home/Profile", "click Profile/Panel/Shop");
        Assert.True(Shown("Shop/Panel/Board/Items"));
        Assert.False(Shown("Profile/Panel"));
    }

    [Fact]
    public void Helpers_ChildSizeFitter_ScrollToBottom_ShuffledDeck()
    {
        Launch();
        // With Hello shown the board is 300 by 60. Resizing its first child to 400 by 10 makes the
        // board 440 by 30, which is 40 wider and 20 taller than the child.
        AlertManager.Instance.Show("Hello", 5);
        Engine.Frame();
        RectTransform board = (RectTransform)Program.Find("Alert/Panel/Board").transform;
        Assert.Equal((300f, 60f), (board.sizeDelta.x, board.sizeDelta.y));
        ((RectTransform)board.GetChild(0)).sizeDelta = new Vector2(400, 10);
        Engine.Frame();
        Assert.Equal((440f, 30f), (board.sizeDelta.x, board.sizeDelta.y));
        // With verticalFit set to 0, the height is expected to stay at 30 over two frames.
        Scene.SetPrivate(board.GetComponent<ChildSizeFitter>(), "verticalFit", 0);
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(30f, board.sizeDelta.y);

        EventsPopup.Instance.eventView.normalizedPosition = new Vector2(0, 1);
        // Adding a friend logs an event, and the events view is expected to scroll to the bottom,
        // at position (0, 0).
        OnlineController.Instance.FriendAdded("Zoe");
        Assert.Equal((0f, 0f), (EventsPopup.Instance.eventView.normalizedPosition.x, EventsPopup.Instance.eventView.normalizedPosition.y));

        // Shuffle must change the order of the 108 numbers while keeping each exactly once.
        int[] numbers = Enumerable.Range(0, 108).ToArray();
        numbers.Shuffle();
        Assert.NotEqual(Enumerable.Range(0, 108), numbers);
        Assert.Equal(Enumerable.Range(0, 108), numbers.OrderBy(n => n));
    }

    [Fact]
    public void BackKey_ClosesPopupOnItsPlatform_HomeGoesToTheBackground()
    {
        Launch();
        // On the default Android platform, escape closes the online bet popup but leaves the
        // friends popup open. With UNITY_PLATFORM set to WindowsPlayer, escape closes the friends
        // popup too.
        Do("click Welcome/Continue", "click Home/Multiplayer", "key escape", "wait 1");
        Assert.False(Shown("OnlineBet/Panel"));
        Do("click Home/Friends", "key escape", "wait 1");
        Assert.True(Shown("Friends/Panel"));
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "WindowsPlayer");
        Do("key escape", "wait 1");
        Assert.False(Shown("Friends/Panel"));
        Assert.DoesNotContain("moveTaskToBack", Printed("key escape"));
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        Assert.Contains("moveTaskToBack(True)", Printed("key escape"));
    }
}
