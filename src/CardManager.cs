using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardManager : Singleton<CardManager>
{
    public GameObject cardPrefab;
    /// <summary>The deck's cards lie here face down and hidden.</summary>
    public Transform deckRoot;
    /// <summary>Played cards; only the top one shows.</summary>
    public Transform pileRoot;

    private List<UnoCard> deck = new List<UnoCard>();
    private List<UnoCard> pile = new List<UnoCard>();
    private List<UnoCard> allCards = new List<UnoCard>();

    /// <summary>
    /// 108 cards: per colour one 0 and two each of 1-9, SKIP, REVERSE and DRAW2; four WILD and
    /// four WILDDRAW4; shuffled.
    /// </summary>
    public void NewDeck()
    {
        Clear();
        for (int color = 0; color < 4; color++)
        {
            MakeCard((UnoCard.CardColor)color, UnoCard.CardType.ZERO);
            for (int type = (int)UnoCard.CardType.ONE; type <= (int)UnoCard.CardType.DRAW2; type++)
            {
                MakeCard((UnoCard.CardColor)color, (UnoCard.CardType)type);
                MakeCard((UnoCard.CardColor)color, (UnoCard.CardType)type);
            }
        }
        for (int i = 0; i < 4; i++)
        {
            MakeCard(UnoCard.CardColor.BLACK, UnoCard.CardType.WILD);
            MakeCard(UnoCard.CardColor.BLACK, UnoCard.CardType.WILDDRAW4);
        }

        UnoCard[] cards = deck.ToArray();
        cards.Shuffle();
        deck = new List<UnoCard>(cards);
    }

    private void MakeCard(UnoCard.CardColor color, UnoCard.CardType type)
    {
        UnoCard card = Instantiate(cardPrefab).GetComponent<UnoCard>();
        card.cardColor = color;
        card.cardType = type;
        PutInDeck(card);
        allCards.Add(card);
    }

    /// <summary>The card lies face down and hidden in the deck.</summary>
    private void PutInDeck(UnoCard card)
    {
        card.transform.SetParent(deckRoot, false);
        card.TurnFaceUp(false);
        card.gameObject.SetActive(false);
        deck.Add(card);
    }

    /// <summary>All cards gone, from the deck, the pile and the hands.</summary>
    public void Clear()
    {
        foreach (UnoCard card in allCards)
        {
            Destroy(card.gameObject);
        }
        allCards.Clear();
        deck.Clear();
        pile.Clear();
    }

    /// <summary>
    /// Gives the cards one after another; the first at once, all of them within the 0.2 s that a
    /// seat waits before it looks at its hand again.
    /// </summary>
    public IEnumerator DistributeCards(Player player, int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (deck.Count == 0)
            {
                Refill();
            }
            if (deck.Count == 0)
            {
                yield break;
            }

            UnoCard card = deck[deck.Count - 1];
            deck.RemoveAt(deck.Count - 1);
            card.MoveToPlayer(player.playerAlign);
            // The deal of seven lays out the hand once it is over; later draws lay it out at once.
            player.ClampCard(card, !GameManager.Instance.gameReady);

            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// The pile, all but its top card, shuffled, becomes the deck.
    /// </summary>
    private void Refill()
    {
        if (pile.Count < 2)
        {
            return;
        }

        UnoCard[] cards = pile.GetRange(0, pile.Count - 1).ToArray();
        pile.RemoveRange(0, pile.Count - 1);
        cards.Shuffle();
        foreach (UnoCard card in cards)
        {
            PutInDeck(card);
        }
    }

    /// <summary>
    /// Turns up the first number card of the deck to start the pile.
    /// </summary>
    public void TurnUpNumberCard()
    {
        for (int i = deck.Count - 1; i >= 0; i--)
        {
            if (deck[i].cardType <= UnoCard.CardType.NINE)
            {
                UnoCard card = deck[i];
                deck.RemoveAt(i);
                ShowCard(card);
                return;
            }
        }
    }

    /// <summary>
    /// The card lies face up on the pile and sets the colour and type to match; a wild's colour
    /// is set afterwards by the wild calls.
    /// </summary>
    public void ShowCard(UnoCard card)
    {
        if (pile.Count > 0)
        {
            pile[pile.Count - 1].gameObject.SetActive(false);
        }
        pile.Add(card);

        card.transform.SetParent(pileRoot, false);
        card.TurnFaceUp(true);
        card.gameObject.SetActive(true);
        card.MoveToDest(pileRoot.position);

        GameManager.Instance.currentColor = card.cardColor;
        GameManager.Instance.currentType = card.cardType;
    }
}
