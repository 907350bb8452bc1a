/*
 * Drives one seat's hand of Uno cards. Cards arrive through ClampCard, are grouped by colour and
 * laid out by RePositionCards, and leave through UseCard for plays made at this seat or
 * OtherUseCard for plays identified by a numeric code. Each frame, while the turn flag set by
 * MyTurn is on, Update times the turn with fTimer: it checks for playable cards, draws when none
 * exist, arms the Uno call at two cards and, for offline opponent seats, plays a random playable
 * card after a delay. Move is a forced play path using the stricter TimeOutCheckCard rule, and
 * turn order, colour, dealing and game over go through the GameManager and CardManager singletons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Seat position. PLAYER gets availability highlighting, the Uno button and the nNeedCard
    /// handshake. The other values choose the layout root and direction in RePositionCards and mark
    /// seats that act on their own timers offline.
    /// </summary>
    public enum PlayerAlign
    {
        PLAYER,
        LEFT,
        TOP,
        RIGHT
    }

    [SerializeField]
    public PlayerAlign playerAlign;
  
    /// <summary>
    /// Uno state. UseCard treats 1 as an uncalled Uno: it deals two penalty cards before playing,
    /// then resets the value to 0. Update sets 1 when the hand drops to two cards and shows the
    /// button only while the value is below 2.
    /// </summary>
    [HideInInspector]
    public int nUno = 0;
    
    [HideInInspector]
    public bool bCanMove = false;
   
    [HideInInspector]
    public int playerAchie = 1, playerStars = 1;
    [HideInInspector]
    public Sprite playerAvatar;
    [HideInInspector]
    public string playerName;
    [HideInInspector]
    public int playerEmotion;
    [HideInInspector]
    public int userID;
    [HideInInspector]
    public string uid;
    
    //Private Property
    private List<UnoCard> cards = new List<UnoCard>();
    /// <summary>
    /// Set once this seat has re-enabled its whole hand after its turn ended, so that loop runs
    /// once per off-turn period. It is cleared again on each turn frame before a card is played.
    /// </summary>
    bool resetCard = false;
    bool myTurn = false;
    /// <summary>
    /// True after an offline opponent seat drew a card this turn; it doubles the wait before that
    /// seat plays or passes.
    /// </summary>
    bool needCard = false;
    /// <summary>
    /// Seconds since this turn began. It stops growing once usingCard is set and is zeroed while it
    /// is not this seat's turn, or by Reset.
    /// </summary>
    float fTimer = 0f;
    /// <summary>
    /// Set by UseCard; it freezes Update's turn logic until the turn flag goes off or Reset is
    /// called.
    /// </summary>
    bool usingCard = false;

    /// <summary>
    /// Guards Move against re-entry while a draw and recheck are pending.
    /// </summary>
    bool moving = false;
    /// <summary>
    /// Delays are fFactor or fFactorEnd times GameManager.REMAINING seconds. With REMAINING at 5,
    /// an opponent seat acts after 1.04 s, after 2.08 s once it has drawn, and plays its last card
    /// after 2.08 s.
    /// </summary>
    private static float fFactor = 0.208f;
    private static float fFactorEnd = 0.416f;

    private void Start()
    {
    }
    
    void Update()
    {
        if (!GameManager.Instance.gameReady)	return;
        
        if (GameManager.Instance.gameOver)	return;

        if (GameManager.gameMode == GameManager.GAMEMODE.ONLINE)
        {
            if (!PhotonNetwork.player.IsLocal)	return;
        }
        
        if (myTurn)
        {
            //all players
            if (!usingCard)
            {
                // The timer only advances until a card is played this turn.
                fTimer += Time.deltaTime;
                // CheckCards also refreshes the PLAYER seat's card highlighting, so it runs on
                // every frame of the turn, not just once.
                if (CheckCards() == false)
                {
                    //Get Card.
                    if(fTimer >= 0.2f)
                    {
                        // The PLAYER seat only signals the need to draw by setting nNeedCard to 1.
                        // It passes the turn once nNeedCard reads 2; it then clears the value and,
                        // when online, tells the other clients.
                        if (playerAlign == PlayerAlign.PLAYER)
                        {
                            if (GameManager.Instance.nNeedCard == 2)
                            {
                                GameManager.Instance.nNeedCard = 0;
                                
                                GameManager.Instance.NextPlayer();
                                if (GameManager.gameMode == GameManager.GAMEMODE.ONLINE)
                                {
                                    // Tells the other clients that this turn passed without a
                                    // card being played.
                                    PhotonNetwork.RaiseEvent(OnlineController.PASS_EVENT, null, true, null);
                                }
                            }
                            else
                            {
                                GameManager.Instance.nNeedCard = 1;
                            }
                        }
                    else if (GameManager.gameMode == GameManager.GAMEMODE.OFFLINE)
                        {
                            // Offline opponent seat with nothing playable: after one delay it
                            // draws one card and sets needCard. If the hand still has nothing
                            // playable after the doubled delay, it clears needCard and ends its
                            // turn. If the drawn card is playable, later frames take the branch
                            // below instead.
                            if (fTimer >= fFactor * GameManager.REMAINING)
                            {
                                if (needCard)
                                {
                                    if (fTimer >= fFactor * 2 * GameManager.REMAINING)	//Add Card when 2 cards was added.
                                    {
                                        needCard = false;
                                        GameManager.Instance.NextPlayer();
                                    }
                                }
                                else
                                {
                                    needCard = true;
                                    StartCoroutine(CardManager.Instance.DistributeCards(this, 1));
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (playerAlign == PlayerAlign.PLAYER)
                    {
                        // A playable card exists, so any pending draw request for the PLAYER seat
                        // is cleared.
                        GameManager.Instance.nNeedCard = 0;
                    }

                    if (fTimer >= 0.2f)
                    {
                        // At two cards the Uno state is armed. The PLAYER seat sees the button
                        // unless nUno is already 2 or more. An offline opponent seat calls Uno
                        // itself after one delay, but only while nUno is still 0.
                        if (cards.Count == 2)
                        {
                            if (playerAlign == PlayerAlign.PLAYER)
                            {
                                if (nUno < 2)
                                {
                                    nUno = 1;
                                    GameManager.Instance.ShowUnoButton();
                                }
                            }
                            else if (GameManager.gameMode == GameManager.GAMEMODE.OFFLINE)
                            {
                                if (fTimer >= fFactor * GameManager.REMAINING)
                                {
                                    if (nUno == 0)
                                    {
                                        nUno = 1;
                                        GameManager.Instance.Uno(this);
                                    }
                                }
                            }
                        }

                        // Offline opponent seats play a random playable card. With one card left
                        // they wait fFactorEnd times REMAINING; otherwise they wait one delay, or
                        // the doubled delay when needCard shows they just drew.
                        if (GameManager.gameMode == GameManager.GAMEMODE.OFFLINE)
                        {
                            if (playerAlign != PlayerAlign.PLAYER)
                            {
                                if (cards.Count == 1)
                                {
                                    if (fTimer >= fFactorEnd * GameManager.REMAINING)
                                    {
                                        UnoCard card = OrderCard();
                                        if (card != null)
                                        {
                                            UseCard(card);
                                        }
                                        
                                    }
                                }

                                else
                                {
                                    if (fTimer >= fFactor * GameManager.REMAINING)
                                    {
                                        if (needCard)
                                        {
                                            if (fTimer >= fFactor * 2 * GameManager.REMAINING)	//Add Card when 2 cards was added.
                                            {
                                                UnoCard card = OrderCard();
                                                if (card != null)
                                                {
                                                    UseCard(card);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            UnoCard card = OrderCard();
                                            if (card != null)
                                            {
                                                UseCard(card);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                            
                    }
                }

                resetCard = false;
            }
        }
        else
        {
            // Off turn: usingCard and fTimer are cleared so the next turn starts fresh. The PLAYER
            // seat re-enables every card once, undoing the dimming that CheckCards applied.
            usingCard = false;
            fTimer = 0f;

            //Player
            if (playerAlign == PlayerAlign.PLAYER)
            {
                if (resetCard == false)
                {
                    for (int i = 0; i < cards.Count; i++)
                    {
                        cards[i].SetAvailable(true);
                    }
                    resetCard = true;
                }
            }
        }
    }

    /// <summary>
    /// Adds a card to the hand and makes this seat its owner. With bFirst7 true (the default), only
    /// this card animates toward the seat through MoveToPlayer. With false, the whole hand is
    /// re-sorted and laid out again.
    /// </summary>
    public void ClampCard(UnoCard card, bool bFirst7 = true)
    {
        card.owner = this;
        cards.Add(card);
        
        if (bFirst7)
        {
            card.MoveToPlayer(playerAlign);
        }
        else
        {
            RePositionCards();
        }
    }
        
    /// <summary>
    /// Reorders the hand. Cards are split by colour, each colour group is bubble-sorted by
    /// cardType, and groups are emitted in ascending order of their smallest cardType, followed by
    /// the black cards. Example: red {3, 7} and blue {1, 9} give blue 1, 9, then red 3, 7.
    /// </summary>
    public void ReSiblingCards()
    {
        List<UnoCard> cardRed = new List<UnoCard>();
        List<UnoCard> cardYellow = new List<UnoCard>();
        List<UnoCard> cardGreen = new List<UnoCard>();
        List<UnoCard> cardBlue = new List<UnoCard>();
        List<UnoCard> cardBlack = new List<UnoCard>();

        foreach (var card in cards)
        {
            if (card.cardColor == UnoCard.CardColor.BLACK)
                cardBlack.Add(card);
            if(card.cardColor == UnoCard.CardColor.RED)
                cardRed.Add(card);
            if (card.cardColor == UnoCard.CardColor.YELLOW)
                cardYellow.Add(card);
            if (card.cardColor == UnoCard.CardColor.GREEN)
                cardGreen.Add(card);
            if (card.cardColor == UnoCard.CardColor.BLUE)
                cardBlue.Add(card);
        }

        // Maps each non-empty colour group to its lowest cardType; the loop below repeatedly takes
        // the smallest entry and removes it.
        Dictionary<string, int> dicCards = new Dictionary<string, int>();
        
        if(cardRed.Count > 0)
        {
            SortCards(ref cardRed);
            dicCards["red"] = (int)cardRed[0].cardType;
        }
        
        if(cardYellow.Count > 0)
        {
            SortCards(ref cardYellow);
            dicCards["yellow"] = (int)cardYellow[0].cardType;
        }
        
        if (cardGreen.Count > 0 )
        {
            SortCards(ref cardGreen);
            dicCards["green"] = (int)cardGreen[0].cardType;
        }
        if (cardBlue.Count > 0)
        {
            SortCards(ref cardBlue);
            dicCards["blue"] = (int)cardBlue[0].cardType;
        }

        List<UnoCard> tempCards = new List<UnoCard>();
        
        while (dicCards.Keys.Count > 0)
        {
            // Only entries strictly below nMin are picked, starting from 20. If no remaining entry
            // is below 20, strKey stays empty and the else branch ends the loop.
            int nMin = 20;
            string strKey = string.Empty;
            string[] keyArr= new string[dicCards.Keys.Count];
            int[] valArr = new int[dicCards.Keys.Count];
            
            dicCards.Keys.CopyTo(keyArr, 0);
            dicCards.Values.CopyTo(valArr, 0);

            for (int i = 0; i < dicCards.Keys.Count; i++)
            {
                if (valArr[i] < nMin)
                {
                    nMin = valArr[i];
                    strKey = keyArr[i];
                }
            }
            if (strKey == "red")
                tempCards.AddRange(cardRed);
            else if (strKey == "yellow")
                tempCards.AddRange(cardYellow);
            else if (strKey == "green")
                tempCards.AddRange(cardGreen);
            else if (strKey == "blue")
                tempCards.AddRange(cardBlue);
            else
                break;

            dicCards.Remove(strKey);
        }
        // Wild cards have no colour group and come last, so the hand keeps them.
        tempCards.AddRange(cardBlack);
        
        // The old list object is cleared and the field now points to tempCards, so a list obtained
        // earlier from GetCards becomes empty rather than following the hand.
        cards.Clear();
        cards = tempCards;
        
        for(int i = 0; i < cards.Count; i++)
        {
            // Calling SetAsLastSibling in list order makes the sibling order, and so the UI draw
            // order, follow the sorted hand.
            cards[i].transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Lays the sorted hand out around the seat's root. Each card sits at root minus index spacings
    /// plus i spacings, so index shifts the row back to keep it roughly centred. For the PLAYER
    /// seat, scale also shrinks the spacing as the hand grows.
    /// </summary>
    public void RePositionCards()
    {
        ReSiblingCards();
        
        int index = 0;
        float scale = 1f;
        int cardCount = cards.Count;
        float reduceScale = 0;
        // Spacing scale is 1 below 12 cards, 0.833 from 12 and 0.666 from 16. From 24 cards the
        // PLAYER seat uses two rows (reduceScale 1). Scale returns to 1 only for exactly 24 cards,
        // since cardCount minus 12 must be at most 12.
        if (cardCount >= 12)
            scale = 0.833f;
        if (cardCount >= 16)
            scale = 0.666f;
                
        if (cardCount >= 24)
        {
            if (cardCount - 12 <= 12)
                scale = 1f;
            reduceScale = 1f;
        }

        // Shift in card slots for hands above 8: half the excess, rounded, times scale, truncated.
        // 10 cards give 2·0.5 + 0.501 = 1.501, so 1. 14 cards give 3.501, so 3, and then 3·0.833 =
        // 2.499, so 2.
        if(cardCount > 8)
        {
            index = (int)((cardCount - 8)*0.5f + 0.501f);
            index = (int)(index * scale);
        }
        
        if (playerAlign == PlayerAlign.PLAYER)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                // Two rows: the first 12 cards use a fixed shift of 2 slots with unscaled spacing.
                // The rest sit one CARDRANGE2 lower, with a shift recomputed from the cards beyond
                // 12. For 26 cards: (26 − 20)·0.5 + 0.501 = 3.501, so 3, and 3 times 0.666 gives 1
                // slot.
                if (reduceScale > 0f)
                {
                    if (i < 12)
                    {
                        index = 2;
                       
                        Vector3 dest = GameManager.Instance.playerCardRoot.position - new Vector3(index * GameManager.CARDRANGE2, 0f, 0f) + new Vector3(i * GameManager.CARDRANGE2, 0f, 0f);
                        cards[i].MoveToDest (dest);
                    }
                    else
                    {
                        index = (int)((cardCount - 12 - 8)*0.5f + 0.501f);
                        index = (int)(index * scale);
                        Vector3 dest = GameManager.Instance.playerCardRoot.position - new Vector3(index * GameManager.CARDRANGE2 * scale, reduceScale * GameManager.CARDRANGE2, 0f) + new Vector3((i - 12) * GameManager.CARDRANGE2 * scale, 0f, 0f);
                        cards[i].MoveToDest (dest);
                    }
                }
                else
                {
                    Vector3 dest = GameManager.Instance.playerCardRoot.position - new Vector3(index * GameManager.CARDRANGE2 * scale, 0f, 0f) + new Vector3(i * GameManager.CARDRANGE2 * scale, 0f, 0f);
                    cards[i].MoveToDest (dest);
                }
            }
        }
        else if (playerAlign == PlayerAlign.LEFT)
        {
            // LEFT stacks cards vertically from its root, using unscaled CARDRANGE spacing and the
            // shared index shift.
            for (int i = 0; i < cards.Count; i++)
            {
                Vector3 dest = GameManager.Instance.leftplayerCardRoot.position - new Vector3(0f, index * GameManager.CARDRANGE, 0f) + new Vector3(0f, i * GameManager.CARDRANGE, 0f);
                cards[i].MoveToDest (dest);
            }
        }
        else if (playerAlign == PlayerAlign.TOP)
        {
            // TOP lays cards out horizontally with the same unscaled spacing and shift.
            for (int i = 0; i < cards.Count; i++)
            {
                Vector3 dest = GameManager.Instance.topplayerCardRoot.position - new Vector3(index * GameManager.CARDRANGE, 0f, 0f) + new Vector3(i * GameManager.CARDRANGE, 0f, 0f);
                cards[i].MoveToDest (dest);
            }
        }
        else
        {
            // The remaining seat, RIGHT, stacks vertically like LEFT but from the right root.
            for (int i = 0; i < cards.Count; i++)
            {
                Vector3 dest = GameManager.Instance.rightplayerCardRoot.position - new Vector3(0f, index * GameManager.CARDRANGE, 0f) + new Vector3(0f, i * GameManager.CARDRANGE, 0f);
                cards[i].MoveToDest (dest);
            }
        }
    }

    /// <summary>
    /// Bubble sort by ascending cardType, done in place on the passed list. It stops after a pass
    /// with no swaps or after n − 1 passes. Equal types keep their order because only strictly
    /// smaller neighbours are swapped.
    /// </summary>
    private void SortCards(ref List<UnoCard> cards)
    {
        bool swapped = true;
        int j = 0;
        UnoCard tmp;
        int n = cards.Count;
        while (swapped && j < n - 1)
        {
            swapped = false;
            j++;
            for (int i = 0; i < n - 1; i++)
            {
                if (cards[i+1].cardType < cards[i].cardType)
                {
                    tmp = cards[i];
                    cards[i] = cards[i + 1];
                    cards[i + 1] = tmp;
                    swapped = true;
                }
            }
                
        }
    }


    //Check Avaliable Cards
    public bool CheckCards()
    {
        // Counts the cards that CheckCard allows and, for the PLAYER seat, marks each card
        // available or not, which the hand highlighting reflects. Returns whether at least one
        // card is playable; an empty hand returns false.
        int nTotalCnt = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            if (CheckCard(cards[i]))
            {
                nTotalCnt++;
                
                if (playerAlign == PlayerAlign.PLAYER)
                {
                    cards[i].SetAvailable(true);
                }
            }
            else
            {
                if (playerAlign == PlayerAlign.PLAYER)
                {
                    cards[i].SetAvailable(false);
                }
            }
        }

        if (nTotalCnt == 0)
        {
            return false;
        }
        return true;
    }

    public bool TimeOutCheckCards()
    {
        // Same count under the stricter TimeOutCheckCard rule, with no highlighting changes; used
        // by the forced-play path.
        int nTotalCnt = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            if (TimeOutCheckCard(cards[i]))
            {
                nTotalCnt++;
            }
        }
        
        if (nTotalCnt == 0)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Types from WILD upward match anything. Any other card needs the current colour or the
    /// current type, but a card of type SKIP or above in another colour is rejected even when its
    /// type matches. A blue 5 on a red 5 is playable; a blue SKIP on a red SKIP is not.
    /// </summary>
    public bool CheckCard(UnoCard card)	//Check that can use this card.
    {
        // card black is all players!
        if (card.cardType >= UnoCard.CardType.WILD)
        {
            return true;
        }
        
        //At least 1 match.
        int nAvaliable = 2;
        if (card.cardColor != GameManager.Instance.currentColor)
        {
            nAvaliable--;
            
            if (card.cardType >= UnoCard.CardType.SKIP)
                return false;
        }

        if (card.cardType != GameManager.Instance.currentType)
        {
            nAvaliable--;
        }

        if (nAvaliable > 0)
        {
            return true;
        }

        return false;
    }

    public bool TimeOutCheckCard(UnoCard card)	//Check that can use this card.
    {
        // The timeout rule rejects every type from SKIP upward, so only cards below SKIP in the
        // enum can be chosen, and those still need a colour or type match.
        if (card.cardType >= UnoCard.CardType.SKIP)
        {
            return false;
        }
        
        //At least 1 match.
        int nAvaliable = 2;
        if (card.cardColor != GameManager.Instance.currentColor)
        {
            nAvaliable--;
        }

        if (card.cardType != GameManager.Instance.currentType)
        {
            nAvaliable--;
        }

        if (nAvaliable > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a random card among those CheckCard allows. Random.Range with int bounds excludes
    /// the upper bound, so any playable card can be picked. Update calls this only after CheckCards
    /// returned true for the turn.
    /// </summary>
    UnoCard  OrderCard()
    {
        List<UnoCard> searchedCard = new List<UnoCard>();
        for (int i = 0; i < cards.Count; i++)
        {
            if (CheckCard(cards[i]))
            {
                searchedCard.Add(cards[i]);
            }
        }

        int nSel = UnityEngine.Random.Range(0, searchedCard.Count);
        return searchedCard[nSel];
    }

    /// <summary>
    /// Random pick under the timeout rule. Move and WaitForRecheck call it only after
    /// TimeOutCheckCards returned true.
    /// </summary>
    UnoCard TimeOutOrderCard()
    {
        List<UnoCard> searchedCard = new List<UnoCard>();

        for (int i = 0; i < cards.Count; i++)
        {
            if (TimeOutCheckCard(cards[i]))
            {
                searchedCard.Add(cards[i]);
            }
        }
        
        int nSel = UnityEngine.Random.Range(0, searchedCard.Count);
        return searchedCard[nSel];
    }
    
    /// <summary>
    /// Plays a card from this hand. An uncalled Uno (nUno 1) first deals two penalty cards. The
    /// card is then detached and shown; the hand is laid out again, or the game ends if that was
    /// the last card. Its effect is applied through GameManager, and only the plain-card branch
    /// calls NextPlayer directly.
    /// </summary>
    public void UseCard(UnoCard card)
    {
        if (nUno == 1)
        {
            StartCoroutine(CardManager.Instance.DistributeCards(this, 2));
            
            if (playerAlign == PlayerAlign.PLAYER)
            {
                GameManager.Instance.HideUnoButton();
            }
        }
        nUno = 0;
        // usingCard stops Update from acting again this turn; needCard is cleared so the next turn
        // waits the normal delay.
        usingCard = true;
        needCard = false;
        card.owner = null;
        cards.Remove(card);
        
        if (cards.Count == 0)
        {
            GameManager.Instance.gameOver = true;
        }
        else
        {
            RePositionCards();
        }

        CardManager.Instance.ShowCard(card);

        if (GameManager.gameMode == GameManager.GAMEMODE.ONLINE)
        {
            // Online, the PLAYER seat reports the play through MakeTurn, except for a wild or wild
            // draw four that leaves cards in hand.
            if (playerAlign == PlayerAlign.PLAYER)
            {
                if ((card.cardType != UnoCard.CardType.WILD && card.cardType != UnoCard.CardType.WILDDRAW4) || cards.Count == 0)
                    GameManager.Instance.MakeTurn(this, card);
            }
        }

        if (card.cardType == UnoCard.CardType.SKIP)		//Skip next player.
        {
            GameManager.Instance.SkipPlayer();
        }
        else if (card.cardType == UnoCard.CardType.REVERSE)		//Reverse
        {
            GameManager.Instance.Reverse();
        }
        else if (card.cardType == UnoCard.CardType.DRAW2)		//Add two card in the next player.
        {
            GameManager.Instance.Draw2();
        }
        else if (card.cardType == UnoCard.CardType.WILD)		//Select current Color.
        {
            if (playerAlign == PlayerAlign.PLAYER)
            {
                GameManager.Instance.Wild ();
            }
            else
            {
                // Opponent seats choose a wild colour at random: Range(0, 4) yields 0 to 3, which
                // is cast directly to CardColor.
                int nCol = UnityEngine.Random.Range(0, 4);
                GameManager.Instance.WildOther((UnoCard.CardColor)nCol);
            }
        }
        else if (card.cardType == UnoCard.CardType.WILDDRAW4)
        {
            if (playerAlign == PlayerAlign.PLAYER)
            {
                GameManager.Instance.WildDraw4 ();
            }
            else
            {
                int nCol = UnityEngine.Random.Range(0, 4);
                GameManager.Instance.WildDraw4Other((UnoCard.CardColor)nCol);
            }
        }
        else
        {
            GameManager.Instance.NextPlayer();
        }
    }

    /// <summary>
    /// Applies a play identified by code = colour·100 + type; for example, colour value 2 with type
    /// value 7 gives 207. The first matching card is removed and its effect applied as in UseCard.
    /// There is no Uno penalty and no MakeTurn call, draw two uses Draw2Other, and the wild colour
    /// comes from newColor. Returns false and leaves the hand untouched when no card matches.
    /// </summary>
    public bool OtherUseCard(int code, int newColor = -1)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            UnoCard card = cards[i];
            int tmpCode = (int)card.cardColor * 100 + (int)card.cardType;
            if(tmpCode == code)
            {
                card.owner = null;
                // Returning right after the removal means the loop never continues over the
                // shortened list.
                cards.Remove(card);

                if (cards.Count == 0)
                {
                    GameManager.Instance.gameOver = true;
                }
                else
                {
                    RePositionCards();
                }

                CardManager.Instance.ShowCard(card);
                
                if (card.cardType == UnoCard.CardType.SKIP)		//Skip next player.
                {
                    GameManager.Instance.SkipPlayer();
                }
                else if (card.cardType == UnoCard.CardType.REVERSE)		//Reverse
                {
                    GameManager.Instance.Reverse();
                }
                else if (card.cardType == UnoCard.CardType.DRAW2)		//Add two card in the next player.
                {
                    GameManager.Instance.Draw2Other();
                }
                else if (card.cardType == UnoCard.CardType.WILD)		//Select current Color.
                {
                    GameManager.Instance.WildOther((UnoCard.CardColor)newColor);
                }
                else if (card.cardType == UnoCard.CardType.WILDDRAW4)
                {
                    GameManager.Instance.WildDraw4Other((UnoCard.CardColor)newColor);
                }
                else
                {
                    GameManager.Instance.NextPlayer();
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the hand list itself, not a copy, so changes made through it change the hand until
    /// ReSiblingCards replaces the list.
    /// </summary>
    public List<UnoCard> GetCards()
    {
        return cards;
    }

    public void MyTurn(bool turn)
    {
        myTurn = turn;
    }

    /// <summary>
    /// Reports the turn flag set by MyTurn.
    /// </summary>
    public bool CanMove()
    { 
        return myTurn;
    }

    /// <summary>
    /// Restarts Update's turn logic for this seat: the timer starts over and card play is allowed
    /// again.
    /// </summary>
    public void Reset()
    {
        usingCard = false;
        fTimer = 0f;
    }

    /// <summary>
    /// Forced move. If the wild colour board is open, it picks one of four colours at random.
    /// Otherwise it plays a random card allowed by the timeout rule, or, with none, draws one card
    /// and rechecks after 0.2 seconds. Online opponent seats neither draw nor play here.
    /// </summary>
    public void Move()
    {
        // moving stays set from the draw until WaitForRecheck finishes, so calls made in between
        // do nothing.
        if (moving)
        {
            return;
        }

        moving = true;
        
        if (GameManager.Instance.wildColorBoard.activeInHierarchy)
        {
            int sel = UnityEngine.Random.Range(0, 4);
            if (sel == 0)
            {
                GameManager.Instance.WildChooseRed();
            }
            else if (sel == 1)
            {
                GameManager.Instance.WildChooseYellow();
            }
            else if (sel == 2)
            {
                GameManager.Instance.WildChooseGreen();
            }
            else
            {
                GameManager.Instance.WildChooseBlue();
            }
            moving = false;
            return;
        }
        
        if (TimeOutCheckCards() == false)
        {
            if (playerAlign == PlayerAlign.PLAYER)
            {
                StartCoroutine(CardManager.Instance.DistributeCards(this, 1));
                StartCoroutine(WaitForRecheck());
            }
            else
            {
                if (GameManager.gameMode == GameManager.GAMEMODE.OFFLINE)
               {
                    StartCoroutine(CardManager.Instance.DistributeCards(this, 1));
                    StartCoroutine(WaitForRecheck());
               }
            }
        }
        else
        {
            // At two cards this seat calls Uno directly before the forced play.
            if (cards.Count == 2)
            {
                GameManager.Instance.Uno(this);
            }

            if (playerAlign == PlayerAlign.PLAYER)
            {
                GameManager.Instance.nNeedCard = 0;
                UseCard(TimeOutOrderCard());
            }
            else
            {
                if (GameManager.gameMode == GameManager.GAMEMODE.OFFLINE)
                {
                    UseCard(TimeOutOrderCard());
                }
            }
            moving = false;
        }
    }

    /// <summary>
    /// Gives the draw coroutine 0.2 seconds, then passes the turn (raising PASS_EVENT online) if
    /// the timeout rule still finds nothing, or plays a random allowed card. Either way Move is
    /// unlocked at the end.
    /// </summary>
    private IEnumerator WaitForRecheck()
    {
        yield return new WaitForSeconds(0.2f);
        if (TimeOutCheckCards() == false)
        {
            GameManager.Instance.NextPlayer();
            if (GameManager.gameMode == GameManager.GAMEMODE.ONLINE)
            {
                PhotonNetwork.RaiseEvent(OnlineController.PASS_EVENT, null, true, null);
            }
        }
        else
        {
            UseCard(TimeOutOrderCard());
        }
        moving = false;
    }
}
