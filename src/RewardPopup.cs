using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The monthly reward of a player in a leaderboard's top ten.
/// </summary>
public class RewardPopup : Singleton<RewardPopup>
{
    public Text descText;

    GameObject firstChild;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    public void Show(bool coinBoard, int place)
    {
        descText.text = "Congratulations! You are number " + place + " on the " + (coinBoard ? "coin" : "win") + " leaderboard this month.";
        firstChild.SetActive(true);
    }

    public void Hide()
    {
        firstChild.SetActive(false);
    }
}
