using UnityEngine;

/// <summary>
/// The bet of a game against the computer.
/// </summary>
public class BetPopup : Singleton<BetPopup>
{
    public int[] betValues;

    private int selectedBet = 0;

    GameObject firstChild;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    public void Show()
    {
        firstChild.SetActive(true);
    }

    /// <summary>
    /// A bet button; a bet above your coins opens the shop.
    /// </summary>
    public void Bet(int index)
    {
        firstChild.SetActive(false);
        if (betValues[index] > PlayerPrefs.GetInt(GameManager.COIN, 0))
        {
            ShopPopup.Instance.Show(0);
            return;
        }
        selectedBet = betValues[index];
        ConfirmBetPopup.Instance.Show();
    }

    public int SelectedBet()
    {
        return selectedBet;
    }

    public void Hide()
    {
        firstChild.SetActive(false);
        HomeManager.Instance.Show();
    }
}
