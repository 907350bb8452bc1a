using UnityEngine;
using UnityEngine.UI;

public class UnoCard : MonoBehaviour
{
    public enum CardColor
    {
        RED,
        YELLOW,
        GREEN,
        BLUE,
        BLACK
    }

    public enum CardType
    {
        ZERO,
        ONE,
        TWO,
        THREE,
        FOUR,
        FIVE,
        SIX,
        SEVEN,
        EIGHT,
        NINE,
        SKIP,
        REVERSE,
        DRAW2,
        WILD,
        WILDDRAW4
    }

    public CardColor cardColor;
    public CardType cardType;

    [HideInInspector]
    public Player owner;

    public Button button;

    /// <summary>
    /// The button only shows whether the card can be tapped; OnClick checks the rules again.
    /// </summary>
    public void SetAvailable(bool available)
    {
        button.interactable = available;
    }

    /// <summary>
    /// A face-up card is named by its face ("RED 7", "BLUE SKIP", "WILD"), a face-down one "Card".
    /// </summary>
    public void TurnFaceUp(bool faceUp)
    {
        if (!faceUp)
            name = "Card";
        else if (cardColor == CardColor.BLACK)
            name = cardType.ToString();
        else
            name = cardColor + " " + (cardType <= CardType.NINE ? ((int)cardType).ToString() : cardType.ToString());
    }

    public void MoveToPlayer(Player.PlayerAlign align)
    {
        Transform root = GameManager.Instance.playerCardRoot;
        if (align == Player.PlayerAlign.LEFT)
            root = GameManager.Instance.leftplayerCardRoot;
        else if (align == Player.PlayerAlign.TOP)
            root = GameManager.Instance.topplayerCardRoot;
        else if (align == Player.PlayerAlign.RIGHT)
            root = GameManager.Instance.rightplayerCardRoot;

        transform.SetParent(root, false);
        // Only your own hand is face up.
        TurnFaceUp(align == Player.PlayerAlign.PLAYER);
        gameObject.SetActive(true);
        MoveToDest(root.position);
    }

    public void MoveToDest(Vector3 dest)
    {
        transform.position = dest;
    }

    /// <summary>
    /// A tap plays one of your own cards on your turn, when it can be played and no wild colour
    /// is being chosen.
    /// </summary>
    public void OnClick()
    {
        if (owner == null || owner.playerAlign != Player.PlayerAlign.PLAYER || !owner.CanMove())
            return;
        if (!GameManager.Instance.gameReady || GameManager.Instance.gameOver || GameManager.Instance.wildColorBoard.activeInHierarchy)
            return;
        if (owner.CheckCard(this))
        {
            owner.UseCard(this);
        }
    }
}
