/*
 * Checks the card game's rules by driving the built scene and asserting on hands, the pile, turn
 * order and saved values. The first group covers card matching and hand ordering. The next cover
 * the last-card call, opponents' plays, turn effects and wilds, then turns that run out and
 * refilling the deck. The rest cover coin and star levels, gift counting, the free coin limit,
 * network time and a cancelled Facebook login. Each test starts from its own fresh data folder and
 * scene, built by the base class.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnoCard.CardColor;
using static UnoCard.CardType;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : SceneTest
{
    /// <summary>
    /// Counts whole days from DateTime.MinValue to the local date, so tests can set today's or
    /// yesterday's stamp in the day-keyed preferences.
    /// </summary>
    static int Today { get { return (DateTime.Now.Date - DateTime.MinValue).Days; } }

    [Fact]
    public void CheckCard_AndTimeOutCheckCard_ColourTypeActionAndWild()
    {
        Launch();
        StartGame(0);
        Top(RED, FIVE);
        // With a red five on top, a card matches by colour or by type, and wilds match anything.
        Assert.True(Me.CheckCard(Card(RED, NINE)));
        Assert.True(Me.CheckCard(Card(BLUE, FIVE)));
        Assert.False(Me.CheckCard(Card(BLUE, SEVEN)));
        Assert.True(Me.CheckCard(Card(RED, SKIP)));
        Assert.True(Me.CheckCard(Card(BLACK, WILD)) && Me.CheckCard(Card(BLACK, WILDDRAW4)));
        Assert.True(Me.TimeOutCheckCard(Card(BLUE, FIVE)));
        // TimeOutCheckCard accepts the plain number match but turns down both the action card and
        // the wild that CheckCard allowed.
        Assert.False(Me.TimeOutCheckCard(Card(RED, SKIP)) || Me.TimeOutCheckCard(Card(BLACK, WILD)));

        Top(BLUE, SKIP);
        // On an action top card a same-type action of another colour is refused, so actions here
        // match only by colour.
        Assert.False(Me.CheckCard(Card(RED, SKIP)));
        Assert.True(Me.CheckCard(Card(BLUE, DRAW2)));
        Assert.True(Me.CheckCard(Card(BLUE, TWO)));
    }

    [Fact]
    public void ReSiblingCards_GroupsByLowestCard_WildsLast_SiblingsFollow()
    {
        Launch();
        StartGame(0);
        Deal(Me, Card(YELLOW, SEVEN), Card(RED, FIVE), Card(BLACK, WILD), Card(BLUE, ZERO), Card(RED, TWO));
        // The blue zero is the lowest card and leads, the red five follows its sibling red two,
        // and the wild goes last.
        Assert.Equal(new[] { "BLUE ZERO", "RED TWO", "RED FIVE", "YELLOW SEVEN", "BLACK WILD" }, Hand(Me));
        Do("wait 0.1");
        // After the wait, the on-screen child order under playerCardRoot has to agree with the
        // sorted hand list.
        Assert.Equal(Me.GetCards().Select(c => c.name), Enumerable.Range(0, 5).Select(i => GameManager.Instance.playerCardRoot.GetChild(i).name));
    }

    [Fact]
    public void UseCard_TwoCardCall_MissedCallDrawsTwo_CalledDoesNot()
    {
        Launch();
        StartGame(0);
        Top(RED, FIVE);
        Deal(Me, Card(RED, SEVEN), Card(BLUE, TWO));
        Do("wait 0.3");
        Assert.True(Shown("Table/Uno"));
        Do("click Table/PlayerCards/RED 7", "wait 0.2");
        // With no call made, playing the second-to-last card leaves three cards: the blue two plus
        // two penalty cards.
        Assert.Equal(3, Me.GetCards().Count);

        TurnTo(Me);
        Top(RED, FIVE);
        Deal(Me, Card(RED, SEVEN), Card(BLUE, TWO));
        // This time the call button is clicked first; once pressed it is hidden, and no penalty
        // follows.
        Do("wait 0.3", "click Table/Uno");
        Assert.False(Shown("Table/Uno"));
        Do("click Table/PlayerCards/RED 7", "wait 0.2");
        Assert.Equal(new[] { "BLUE TWO" }, Hand(Me));
    }

    [Fact]
    public void OtherUseCard_MatchesColourAndType_MissChangesNothing()
    {
        Launch();
        StartGame(0);
        Player left = Seat(Player.PlayerAlign.LEFT);
        Deal(left, Card(RED, SEVEN), Card(BLUE, SEVEN), Card(GREEN, ONE));
        // The argument packs a colour index times 100 plus a type index; 207 matches no card in
        // this hand, so nothing leaves it.
        Assert.False(left.OtherUseCard(2 * 100 + 7));
        Assert.Equal(3, left.GetCards().Count);
        // 307 matches the blue seven, which leaves the hand and shows up on the pile.
        Assert.True(left.OtherUseCard(3 * 100 + 7));
        Assert.Equal(new[] { "GREEN ONE", "RED SEVEN" }, Hand(left));
        Assert.True(Shown("Table/Pile/BLUE 7"));
    }

    [Fact]
    public void SkipReverseDrawTwo_OnFourAndTwoSeats()
    {
        Launch();
        StartGame(0);
        GameManager game = GameManager.Instance;
        Player left = Seat(Player.PlayerAlign.LEFT), top = Seat(Player.PlayerAlign.TOP), right = Seat(Player.PlayerAlign.RIGHT);
        // From the player's turn, a skip passes the left seat and lands on top; reversing then
        // goes to left, and next goes back to the player.
        game.SkipPlayer();
        Assert.True(top.CanMove());
        game.Reverse();
        Assert.True(left.CanMove());
        game.NextPlayer();
        Assert.True(Me.CanMove());
        int cards = right.GetCards().Count;
        // Draw2 gives the next seat, right, two cards and moves the turn past it to top.
        game.Draw2();
        Do("wait 0.1");
        Assert.Equal(cards + 2, right.GetCards().Count);
        Assert.True(top.CanMove());

        // With two players, left and right are hidden, a reverse or skip leaves the turn with the
        // player, and next goes to top.
        GameManager.numberPlayer = 2;
        Engine.Frame(game.ServerReady);
        Do("wait 1");
        Assert.False(left.gameObject.activeSelf || right.gameObject.activeSelf);
        game.Reverse();
        Assert.True(Me.CanMove());
        game.SkipPlayer();
        Assert.True(Me.CanMove());
        game.NextPlayer();
        Assert.True(top.CanMove());
    }

    [Fact]
    public void Wilds_BoardChoosesColour_DrawFourGivesFourAndSkips_ComputerPicksAColour()
    {
        Launch();
        StartGame(0);
        Top(RED, FIVE);
        Deal(Me, Card(BLACK, WILD), Card(BLACK, WILDDRAW4), Card(RED, ONE), Card(BLUE, ONE));
        Do("click Table/PlayerCards/WILD");
        Assert.True(Shown("Table/WildColors/Green"));
        // While the colour board is up, clicking another card does nothing; the count of three
        // only reflects the wild having left the hand.
        Do("click Table/PlayerCards/RED 1");
        Assert.Equal(3, Me.GetCards().Count);
        Do("click Table/WildColors/Green");
        Assert.Equal(GREEN, GameManager.Instance.currentColor);
        Assert.True(Seat(Player.PlayerAlign.LEFT).CanMove());

        TurnTo(Me);
        int leftCards = Seat(Player.PlayerAlign.LEFT).GetCards().Count;
        // A draw four gives left four cards and skips it, so top moves next.
        Do("click Table/PlayerCards/WILDDRAW4", "click Table/WildColors/Blue", "wait 0.2");
        Assert.Equal(leftCards + 4, Seat(Player.PlayerAlign.LEFT).GetCards().Count);
        Assert.True(Seat(Player.PlayerAlign.TOP).CanMove());

        Deal(Seat(Player.PlayerAlign.TOP), Card(BLACK, WILD), Card(GREEN, TWO), Card(GREEN, THREE));
        // The computer at top gets a wild and, within the wait, plays it and picks a real colour
        // instead of black.
        Do("wait 1.2");
        Assert.True(Shown("Table/Pile/WILD"));
        Assert.NotEqual(BLACK, GameManager.Instance.currentColor);
    }

    [Fact]
    public void TurnRunsOut_MovePlaysANumberCard_OrDrawsAndPasses_OrPicksTheWildColour()
    {
        Launch();
        StartGame(0);
        Top(RED, FIVE);
        Deal(Me, Card(RED, SKIP), Card(BLUE, FIVE), Card(GREEN, ONE));
        // When the turn runs out, the automatic move plays the matching number card and not the
        // red skip, then passes the turn to left.
        Do("wait 5.1");
        Assert.True(Shown("Table/Pile/BLUE 5"));
        Assert.True(Seat(Player.PlayerAlign.LEFT).CanMove());

        TurnTo(Me);
        UnoCard top = Card(YELLOW, NINE);
        CardManager.Instance.ShowCard(top);
        Deal(Me, Card(RED, SKIP), Card(BLUE, FIVE), Card(GREEN, ONE));
        Do("wait 5.4");
        // Nothing matches the yellow nine, so a card is drawn; the check counts it in the hand, or
        // adds one when the nine has been deactivated.
        Assert.Equal(4, Me.GetCards().Count + (top.gameObject.activeSelf ? 0 : 1));
        Assert.False(Me.CanMove());

        TurnTo(Me);
        Deal(Me, Card(BLACK, WILD), Card(GREEN, ONE), Card(GREEN, TWO));
        // A wild is played but no colour is clicked; the timeout closes the board, picks a colour
        // and ends the turn.
        Do("click Table/PlayerCards/WILD", "wait 5.1");
        Assert.False(Shown("Table/WildColors"));
        Assert.NotEqual(BLACK, GameManager.Instance.currentColor);
        Assert.False(Me.CanMove());
    }

    [Fact]
    public void Deck_WhenEmpty_IsRefilledFromThePileButItsTopCard()
    {
        Launch();
        StartGame(0);
        Player right = Seat(Player.PlayerAlign.RIGHT);
        Transform deck = CardManager.Instance.deckRoot;
        int inDeck = deck.childCount;
        // The count here works out to 108 - 28 - 1 = 79 cards.
        Assert.Equal(108 - 4 * 7 - 1, inDeck);
        // Dealing the whole deck to right empties it, ready for the refill case.
        Engine.Frame(() => GameManager.Instance.StartCoroutine(CardManager.Instance.DistributeCards(right, inDeck)));
        Do("wait 2");
        Assert.Equal(0, deck.childCount);
        Top(RED, ONE);
        Top(RED, TWO);
        Top(RED, THREE);
        int hand = right.GetCards().Count;
        Engine.Frame(() => GameManager.Instance.StartCoroutine(CardManager.Instance.DistributeCards(right, 2)));
        Do("wait 0.2");
        Assert.Equal(hand + 2, right.GetCards().Count);
        // The pile held the starting card plus the three red cards. The three under the top go
        // back into the deck, two are drawn, and one remains.
        Assert.Equal(1, deck.childCount);
        Assert.True(Shown("Table/Pile/RED 3"));
        Assert.Equal(1, CardManager.Instance.pileRoot.childCount);
    }

    [Fact]
    public void AddCoin_SetsStarLevel_GetMyDataSetsLevelsFromTheRecord()
    {
        PlayerPrefs.SetString(GameManager.UID, "me");
        WriteDb(@"{""users"":{""me"":{""uid"":""me"",""username"":""Me"",""achie"":1,""star"":1,""coin"":2500,""gamewon"":55,""gametime"":10,
            ""avatar"":0,""fbid"":"""",""online"":0,""coinKey"":"""",""winKey"":""""}}}");
        Launch();
        // Star and achievement levels come out as 3 and 4 even though the record stores 1 for
        // each, so they are worked out from other fields.
        Assert.Equal(3, Pref(GameManager.GAMESTAR));
        Assert.Equal(4, Pref(GameManager.GAMEACHIE));
        // Dropping from 2500 to 500 coins lowers the star level to 2, both in preferences and in
        // the database record; going down to zero lowers it to 1.
        GameManager.Instance.AddCoin(-2000, null);
        Assert.Equal(2, Pref(GameManager.GAMESTAR));
        Assert.Equal(2, (int)Db["users"]["me"]["star"]);
        GameManager.Instance.AddCoin(-500, null);
        Assert.Equal(1, Pref(GameManager.GAMESTAR));
    }

    [Fact]
    public void CheckNumberofGift_CountsEachGiftLeft()
    {
        Launch();
        GiftManager gifts = GiftManager.Instance;
        // With nothing claimed there are four gifts. Linking Facebook and rating take two away,
        // and a gift day alone changes nothing. A day reward takes one, and reaching an ads count
        // of 5 takes the last. A free-coin stamp from yesterday makes the free coin available
        // again.
        Assert.Equal(4, gifts.CheckNumberofGift());
        PlayerPrefs.SetString(GameManager.PLAYERFBID, "fb");
        PlayerPrefs.SetInt("Rated", 1);
        Assert.Equal(2, gifts.CheckNumberofGift());
        PlayerPrefs.SetInt("LastGiftDay", Today);
        Assert.Equal(2, gifts.CheckNumberofGift());
        PlayerPrefs.SetInt("DayRewarded", Today);
        Assert.Equal(1, gifts.CheckNumberofGift());
        PlayerPrefs.SetInt("AdsCount", 5);
        Assert.Equal(0, gifts.CheckNumberofGift());
        PlayerPrefs.SetInt("LastFreeCoinDay", Today - 1);
        Assert.Equal(1, gifts.CheckNumberofGift());
    }

    [Fact]
    public void FreeCoin_StopsAtTheDailyLimit_NewDayStartsAgain()
    {
        Launch();
        // An ads count of 4 on today's stamp leaves one free claim worth 20 coins. The next claim
        // brings up the limit alert and pays nothing.
        PlayerPrefs.SetInt("LastFreeCoinDay", Today);
        PlayerPrefs.SetInt("AdsCount", 4);
        Do("click Home/FreeCoin", "wait 3");
        Assert.Equal(20, Pref(GameManager.COIN));
        Do("click Home/FreeCoin");
        Assert.Equal("You reached maximum free coin today !!!", Text("Alert/Panel/Board/Message"));
        Assert.Equal(20, Pref(GameManager.COIN));
        // Once the stamp is yesterday's, the count restarts at 1 and another 20 coins are paid.
        PlayerPrefs.SetInt("LastFreeCoinDay", Today - 1);
        Do("click Home/FreeCoin");
        Assert.Equal(40, Pref(GameManager.COIN));
        Assert.Equal(1, Pref("AdsCount"));
    }

    [Fact]
    public void NetworkTime_ReadsTheDateHeader_NetworkErrorGivesNoTime()
    {
        NetworkTime failed = new NetworkTime();
        // Polls for up to 500 × 10 ms; through the default proxy the request fails, and Time stays
        // null.
        for (int i = 0; i < 500 && !failed.IsDone; i++) System.Threading.Thread.Sleep(10);
        Assert.Null(failed.Time);

        // The proxy now answers with a Date header, which NetworkTime turns into a UTC DateTime.
        DateServer("Tue, 01 Dec 2026 08:30:00 GMT");
        NetworkTime time = new NetworkTime();
        for (int i = 0; i < 500 && !time.IsDone; i++) System.Threading.Thread.Sleep(10);
        Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc), time.Time);
    }

    [Fact]
    public void FacebookLogin_Cancelled_ChangesNothing()
    {
        Launch();
        // With the Facebook user variables cleared by the base constructor, the login click stores
        // no Facebook id and no coins, and the continue button stays shown.
        Do("click Welcome/LoginFacebook", "wait 1");
        Assert.Equal(string.Empty, PlayerPrefs.GetString(GameManager.PLAYERFBID));
        Assert.Equal(0, Pref(GameManager.COIN));
        Assert.True(Shown("Welcome/Continue"));
    }
}
