/*
 * Runs one card game on the table. ServerReady seats two to four players with you first, and the
 * Deal coroutine deals the cards and then sets gameReady; from then on Update counts play time and
 * lets the current seat's Move play when its turn runs out. The turn index, the direction, the
 * turn timer and the seats list are shared by the turn methods, which move play on through
 * PassTurn and SeatAfter. A wild opens the colour board and waits there; the chosen colour then
 * passes the turn, and in online mode the move is raised to the room as a two-int event. When
 * gameOver is set, Update starts GameOver once, which ranks the seats and saves a win, and
 * ClearTable (through ServerPrepare, ServerReady or Quit) resets all of this between games.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : Singleton<GameManager>
{
    public enum GAMEMODE
    {
        OFFLINE = 0,
        ONLINE = 1
    }

    /// <summary>
    /// These static settings outlive a game: popups set the mode before calling ServerPrepare, and
    /// OnlineController sets numberPlayer to the room's player count just before it calls
    /// ServerReady.
    /// </summary>
    public static GAMEMODE gameMode = GAMEMODE.OFFLINE;
    public static int numberPlayer = 4;
    public static bool isFriendRoom = false;
    public static bool isAdmin = false;
    public static bool isFakeName = false;

    /// <summary>The seconds of a turn.</summary>
    public const int REMAINING = 5;
    public const float CARDRANGE = 20f;
    public const float CARDRANGE2 = 40f;

    /// <summary>
    /// These PlayerPrefs keys are shared with other classes, so renaming one makes the game read
    /// defaults instead of the saved values.
    /// </summary>
    public const string PLAYERFBID = "PLAYERFBID";
    public const string COIN = "COIN";
    public const string PLAYERNAME = "PLAYERNAME";
    public const string LASTDAY = "LASTDAY";
    public const string GAMETIMEDAY = "GAMETIMEDAY";
    public const string GAMETIMETOTAL = "GAMETIMETOTAL";
    public const string AVATARUNLOCK = "AVATARUNLOCK";
    public const string FBAVATAR = "FBAVATAR";
    public const string UNOUNLOCK = "UNOUNLOCK";
    public const string DESKUNLOCK = "DESKUNLOCK";
    public const string BACKGROUNDUNLOCK = "BACKGROUNDUNLOCK";
    public const string CHATUNLOCK = "CHATUNLOCK";
    public const string EFFECTUNLOCK = "EFFECTUNLOCK";
    public const string GAMEWON = "GAMEWON";
    public const string GAMESTAR = "GAMESTAR";
    public const string GAMEACHIE = "GAMEACHIE";
    public const string PLAYERAVATARURL = "PLAYERAVATARURL";
    public const string AVATAR = "AVATAR";
    public const string UNOSTYLE = "UNOSTYLE";
    public const string DESKSTYLE = "DESKSTYLE";
    public const string BACKGROUNDSTYLE = "BACKGROUNDSTYLE";
    public const string CHATSTYLE = "CHATSTYLE";
    public const string EFFECTSTYLE = "EFFECTSTYLE";
    public const string UID = "UID";
    public const string COINKEY = "COINKEY";
    public const string WINKEY = "WINKEY";
    public const string LASTREWARDMONTH = "LASTREWARDMONTH";

    /// <summary>
    /// Today as a count of days: the form of every saved day (LASTDAY, LastGiftDay, DayRewarded,
    /// LastFreeCoinDay), so the same day of another month differs.
    /// </summary>
    public static int Today { get { return (DateTime.Now.Date - DateTime.MinValue).Days; } }

    /// <summary>The room's event of a move: the card's code and the colour to play.</summary>
    public const byte MOVE_EVENT = 1;

    /// <summary>
    /// Seat i takes computerNames[i - 1], so these three names cover the most computer seats a game
    /// can have.
    /// </summary>
    private static readonly string[] computerNames = { "Alice", "Bob", "Carol" };

    /// <summary>
    /// It is set true only at the end of Deal. Until then Update neither times turns nor checks
    /// gameOver, and TakeCard and UnoCard.OnClick do nothing.
    /// </summary>
    [HideInInspector]
    public bool gameReady = false;
    /// <summary>
    /// Update clears gameReady before it starts GameOver, so the ranking runs only once.
    /// </summary>
    [HideInInspector]
    public bool gameOver = false;
    /// <summary>
    /// TakeCard draws only while this is 1 and then sets it to 2; ClearTable puts it back to 0.
    /// </summary>
    [HideInInspector]
    public int nNeedCard = 0;
    [HideInInspector]
    public UnoCard.CardColor currentColor;
    [HideInInspector]
    public UnoCard.CardType currentType;

    /// <summary>
    /// These are the parents for each seat's cards, picked by UnoCard.MoveToPlayer from the seat's
    /// alignment.
    /// </summary>
    public Transform playerCardRoot;
    public Transform leftplayerCardRoot;
    public Transform topplayerCardRoot;
    public Transform rightplayerCardRoot;
    public GameObject wildColorBoard;
    public GameObject unoButton;
    /// <summary>The seats and their name labels, in the order of Player.PlayerAlign.</summary>
    public Player[] players;
    public Text[] playerNameTexts;
    /// <summary>The colour to play and whose turn it is.</summary>
    public Text statusText;

    /// <summary>
    /// The seats in play, in turn order, built by ServerReady with you at index 0; turn indexes
    /// this list, and direction is +1 or -1.
    /// </summary>
    private List<Player> seats = new List<Player>();
    private int turn = 0;
    private int direction = 1;
    /// <summary>
    /// Seconds of the current turn, reset by Deal and PassTurn.
    /// </summary>
    private float fTurnTimer = 0f;
    /// <summary>
    /// Tells WildChoose whether the open colour board came from a wild draw four.
    /// </summary>
    private bool wildDraw4 = false;
    /// <summary>
    /// Enabled only while a game is on the table; otherwise Update returns at once.
    /// </summary>
    private Canvas canvas;

    void Awake()
    {
        // A stored 1 turns the flag on; any other value, or no value, leaves it off.
        isAdmin = PlayerPrefs.GetInt("ADMIN", 0) == 1;
        isFakeName = PlayerPrefs.GetInt("AutoName", 0) == 1;
    }

    void Start()
    {
        // Needs a Canvas on this object. The table stays hidden until ServerReady enables it.
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;
        wildColorBoard.SetActive(false);
        unoButton.SetActive(false);
    }

    void Update()
    {
        if (!canvas.enabled)
            return;

        // This check comes before the gameReady check, so Escape also works while the cards are
        // being dealt.
        if (Input.GetKeyUp(KeyCode.Escape) && !QuitGamePopup.Instance.IsShowing() && !GameOverManager.Instance.IsShowing())
        {
            QuitGamePopup.Instance.Show();
        }

        if (!gameReady)
            return;

        if (gameOver)
        {
            gameReady = false;
            StartCoroutine(GameOver());
            return;
        }

        // Each frame of a running game adds its time to both the day's and the total play time.
        PlayerPrefs.SetFloat(GAMETIMEDAY, PlayerPrefs.GetFloat(GAMETIMEDAY, 0) + Time.deltaTime);
        PlayerPrefs.SetFloat(GAMETIMETOTAL, PlayerPrefs.GetFloat(GAMETIMETOTAL, 0) + Time.deltaTime);

        statusText.text = "Colour " + currentColor + ", " + seats[turn].playerName + "'s turn";

        // A turn that runs out plays itself.
        fTurnTimer += Time.deltaTime;
        // With REMAINING at 5, the seat's Move runs once its turn has lasted 5 seconds. Only
        // PassTurn and Deal reset the timer.
        if (fTurnTimer >= REMAINING)
        {
            seats[turn].Move();
        }
    }

    /// <summary>
    /// Seats numberPlayer players, you first, deals seven each, turns up a number card and gives
    /// you the first turn.
    /// </summary>
    public void ServerReady()
    {
        ClearTable();
        canvas.enabled = true;
        WaitingPopup.Instance.Hide();

        // Two players face each other (PLAYER, TOP), three take PLAYER, LEFT and RIGHT, and any
        // other count gets all four seats.
        Player.PlayerAlign[] aligns = numberPlayer == 2 ? new[] { Player.PlayerAlign.PLAYER, Player.PlayerAlign.TOP }
            : numberPlayer == 3 ? new[] { Player.PlayerAlign.PLAYER, Player.PlayerAlign.LEFT, Player.PlayerAlign.RIGHT }
            : new[] { Player.PlayerAlign.PLAYER, Player.PlayerAlign.LEFT, Player.PlayerAlign.TOP, Player.PlayerAlign.RIGHT };
        foreach (Player player in players)
        {
            // Seats out of play are hidden and keep userID 0.
            player.gameObject.SetActive(aligns.Contains(player.playerAlign));
            player.userID = 0;
        }
        for (int i = 0; i < aligns.Length; i++)
        {
            // players is indexed by the PlayerAlign value, so its order must match that enum. The
            // userIDs follow seat order: with three players, PLAYER gets 1, LEFT 2 and RIGHT 3.
            Player player = players[(int)aligns[i]];
            player.userID = i + 1;
            if (i == 0)
            {
                player.playerName = PlayerPrefs.GetString(PLAYERNAME, "Guest-" + OnlineController.GetUniqueID());
                player.playerAvatar = ResourcesManager.Instance.GetCurrentAvatar();
            }
            else
            {
                player.playerName = computerNames[i - 1];
                player.playerAvatar = ResourcesManager.Instance.defaultAvatars[Random.Range(0, ResourcesManager.Instance.defaultAvatars.Length)].icon;
            }
            playerNameTexts[(int)aligns[i]].text = player.playerName;
            seats.Add(player);
        }

        CardManager.Instance.NewDeck();
        // Dealing runs over several frames, and gameReady stays false until it ends.
        StartCoroutine(Deal());
    }

    IEnumerator Deal()
    {
        foreach (Player player in seats)
        {
            // Waits until each seat has its seven cards before dealing to the next seat.
            yield return CardManager.Instance.DistributeCards(player, 7);
        }
        foreach (Player player in seats)
        {
            player.RePositionCards();
        }
        CardManager.Instance.TurnUpNumberCard();

        // You always start, and play begins in direction +1.
        turn = 0;
        direction = 1;
        seats[0].MyTurn(true);
        seats[0].Reset();
        fTurnTimer = 0f;
        gameReady = true;
    }

    /// <summary>
    /// Clears any earlier table for a game that the server will start.
    /// </summary>
    public void ServerPrepare()
    {
        ClearTable();
    }

    /// <summary>
    /// Resets the flags, every seat's hand and Uno count, the seats list and the card manager, so a
    /// game can start from any earlier state.
    /// </summary>
    private void ClearTable()
    {
        gameReady = false;
        gameOver = false;
        nNeedCard = 0;
        wildDraw4 = false;
        foreach (Player player in players)
        {
            player.GetCards().Clear();
            player.MyTurn(false);
            player.nUno = 0;
        }
        seats.Clear();
        CardManager.Instance.Clear();
        wildColorBoard.SetActive(false);
        HideUnoButton();
    }

    /// <summary>
    /// Ends the table and shows home; an online game leaves its room.
    /// </summary>
    public void Quit()
    {
        ClearTable();
        canvas.enabled = false;
        if (gameMode == GAMEMODE.ONLINE)
        {
            // Only an online game has a room to leave.
            PhotonNetwork.LeaveRoom();
        }
        WaitingPopup.Instance.Hide();
        HomeManager.Instance.Show();
    }

    IEnumerator GameOver()
    {
        wildColorBoard.SetActive(false);
        HideUnoButton();
        // The last card shows for a moment.
        yield return new WaitForSeconds(1f);

        // The winner has no card left; the others follow by fewest cards.
        List<Player> ranked = seats.OrderBy(p => p.GetCards().Count).ToList();
        int rank = ranked.IndexOf(players[(int)Player.PlayerAlign.PLAYER]);
        bool winner = rank == 0;
        // Only first place counts as a win and updates the saved achievement level.
        if (winner)
        {
            int won = PlayerPrefs.GetInt(GAMEWON, 0) + 1;
            PlayerPrefs.SetInt(GAMEWON, won);
            PlayerPrefs.SetInt(GAMEACHIE, Level(ResourcesManager.Instance.achievementLevelValues, won));
            RankPopup.Instance.WriteNewWin(won);
        }
        // The avatars and names are passed in rank order.
        GameOverManager.Instance.Show(ranked.Select(p => p.playerAvatar).ToList(), ranked.Select(p => p.playerName).ToList(), winner, rank);
    }

    /// <summary>
    /// The level (from 1) of the last threshold that the value reaches, as RankPopup reckons it.
    /// </summary>
    private static int Level(int[] levelValues, int value)
    {
        // Walks the thresholds in order and stops at the first one not met, so they must be
        // ascending. With {0, 10, 50}, a value of 12 gives 2 and 60 gives 3; a value below the
        // first threshold, or an empty array, gives 1.
        int level = 1;
        for (int i = 0; i < levelValues.Length; i++)
        {
            if (value >= levelValues[i])
                level = i + 1;
            else
                break;
        }
        return level;
    }

    /// <summary>
    /// Saves the new coin total and its star level before running the callback, which may be null.
    /// </summary>
    public void AddCoin(int amount, Action callback)
    {
        int coin = PlayerPrefs.GetInt(COIN, 0) + amount;
        PlayerPrefs.SetInt(COIN, coin);
        PlayerPrefs.SetInt(GAMESTAR, Level(ResourcesManager.Instance.starLevelValues, coin));
        RankPopup.Instance.WriteNewCoin(coin);
        if (callback != null)
        {
            callback();
        }
    }

    #region turns
    private int SeatAfter(int steps)
    {
        int n = seats.Count;
        // Adding n turns C#'s negative remainder into a valid seat: with four seats, turn 0 and
        // direction -1, one step gives (-1 % 4 + 4) % 4 = 3.
        return ((turn + direction * steps) % n + n) % n;
    }

    private void PassTurn(int steps)
    {
        // With no seats, SeatAfter would divide by zero, so nothing happens before a game is
        // seated.
        if (seats.Count == 0)
            return;

        // The old seat is switched off, the turn moves, the new seat is reset, and its timer
        // starts from 0.
        seats[turn].MyTurn(false);
        turn = SeatAfter(steps);
        seats[turn].MyTurn(true);
        seats[turn].Reset();
        fTurnTimer = 0f;
    }

    public void NextPlayer()
    {
        PassTurn(1);
    }

    public void SkipPlayer()
    {
        PassTurn(2);
    }

    /// <summary>
    /// With two seats a reverse acts as a skip.
    /// </summary>
    public void Reverse()
    {
        // The direction flips before the pass, so the turn goes the new way: with three seats at
        // turn 1, play moves to seat 0. With two seats, two steps come back to the player who
        // reversed.
        direction = -direction;
        PassTurn(seats.Count == 2 ? 2 : 1);
    }

    /// <summary>
    /// The next seat draws and loses its turn.
    /// </summary>
    private void DrawAndSkip(int count)
    {
        if (seats.Count == 0)
            return;

        // The drawing seat is found before the turn moves, and its cards come from a coroutine
        // that is not waited on. With four seats at turn 3, seat 0 draws and seat 1 plays next.
        StartCoroutine(CardManager.Instance.DistributeCards(seats[SeatAfter(1)], count));
        PassTurn(2);
    }

    public void Draw2()
    {
        DrawAndSkip(2);
    }

    public void Draw2Other()
    {
        DrawAndSkip(2);
    }

    /// <summary>
    /// The turn stays put until a colour is chosen, and UnoCard.OnClick ignores taps while the
    /// board is showing.
    /// </summary>
    public void Wild()
    {
        wildDraw4 = false;
        wildColorBoard.SetActive(true);
    }

    public void WildDraw4()
    {
        wildDraw4 = true;
        wildColorBoard.SetActive(true);
    }

    public void WildChooseRed()
    {
        WildChoose(UnoCard.CardColor.RED);
    }

    public void WildChooseYellow()
    {
        WildChoose(UnoCard.CardColor.YELLOW);
    }

    public void WildChooseGreen()
    {
        WildChoose(UnoCard.CardColor.GREEN);
    }

    public void WildChooseBlue()
    {
        WildChoose(UnoCard.CardColor.BLUE);
    }

    private void WildChoose(UnoCard.CardColor color)
    {
        wildColorBoard.SetActive(false);
        currentColor = color;
        if (gameMode == GAMEMODE.ONLINE)
        {
            // The wild is sent now, with its colour.
            RaiseMove((int)UnoCard.CardColor.BLACK * 100 + (int)currentType);
        }
        // The turn passes only after the move is sent.
        if (wildDraw4)
            DrawAndSkip(4);
        else
            NextPlayer();
    }

    /// <summary>
    /// A wild from another seat arrives with its colour already chosen, so no board opens.
    /// </summary>
    public void WildOther(UnoCard.CardColor color)
    {
        currentColor = color;
        NextPlayer();
    }

    public void WildDraw4Other(UnoCard.CardColor color)
    {
        currentColor = color;
        DrawAndSkip(4);
    }
    #endregion

    public void Uno(Player player)
    {
        player.nUno = 2;
        if (player.playerAlign == Player.PlayerAlign.PLAYER)
        {
            HideUnoButton();
        }
    }

    /// <summary>The two-card call button.</summary>
    public void CallUno()
    {
        Uno(players[(int)Player.PlayerAlign.PLAYER]);
    }

    public void ShowUnoButton()
    {
        unoButton.SetActive(true);
    }

    public void HideUnoButton()
    {
        unoButton.SetActive(false);
    }

    /// <summary>
    /// The deck's button: on your turn, when no card can be played, draws one card.
    /// </summary>
    public void TakeCard()
    {
        Player player = players[(int)Player.PlayerAlign.PLAYER];
        // Draws only on your turn in a running game, and only while nNeedCard is 1; setting it to
        // 2 keeps a second tap from drawing again.
        if (!gameReady || gameOver || !player.CanMove() || nNeedCard != 1)
            return;

        StartCoroutine(CardManager.Instance.DistributeCards(player, 1));
        nNeedCard = 2;
    }

    /// <summary>
    /// Raises your move to the room as the card's code, colour * 100 + type, with the colour to play.
    /// </summary>
    public void MakeTurn(Player player, UnoCard card)
    {
        // The code packs colour and type together: BLUE (3) SKIP (10) gives 310.
        RaiseMove((int)card.cardColor * 100 + (int)card.cardType);
    }

    private void RaiseMove(int code)
    {
        // OnlineController.OnEvent reads index 0 as the card's code and index 1 as the colour to
        // play.
        PhotonNetwork.RaiseEvent(MOVE_EVENT, new int[] { code, (int)currentColor }, true, null);
    }
}
