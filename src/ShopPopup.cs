/*
 * Shows the shop at one page, hiding every child of the board except the one at the page index;
 * Hide goes back home.
 */
using UnityEngine;

/// <summary>
/// The shop; each page is a child of the board.
/// </summary>
public class ShopPopup : Singleton<ShopPopup>
{
    GameObject firstChild;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    public void Show(int page)
    {
        firstChild.SetActive(true);
        Transform board = firstChild.transform.GetChild(0);
        // A page index outside the range leaves every page hidden.
        for (int i = 0; i < board.childCount; i++)
        {
            board.GetChild(i).gameObject.SetActive(i == page);
        }
    }

    public void Hide()
    {
        firstChild.SetActive(false);
        HomeManager.Instance.Show();
    }
}
