using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;

public class GameOverManager : Singleton<GameOverManager>
{
    public GameObject continueButton;
    public GameObject loseImage;
    public GameObject winnerImage;

    public GameObject first;
    public GameObject firstwinner;
    public GameObject firstwinnerFx;

    public GameObject second;
    public GameObject third;
    public GameObject fourth;

    public Image firstWinnerAvatar;
    public Image firstAvatar;
    public Image secondAvatar;
    public Image thirdAvatar;
    public Image fourthAvatar;

    public Text firstName;
    public Text secondName;
    public Text thirdName;
    public Text fourthName;

    public GameObject secondFx;
    public GameObject thirdFx;
    public GameObject fourFx;

    private Vector3 vSecondPosition;
    private Vector3 vThirdPosition;
    private Vector3 vFourthPosition;

    private Canvas canvas;
    // Use this for initialization
    void Start()
    {
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;
        vSecondPosition = second.GetComponent<RectTransform>().anchoredPosition;
        vThirdPosition = third.GetComponent<RectTransform>().anchoredPosition;
        vFourthPosition = fourth.GetComponent<RectTransform>().anchoredPosition;
    }

    void Update()
    {
        if (canvas.isActiveAndEnabled && Input.GetKeyUp(KeyCode.Escape))
        {
#if UNITY_ANDROID
            if (Application.platform == RuntimePlatform.Android)
            {
                Continue();
            }
#endif
        }
    }
    public void Continue()
    {
        if (firstwinner.activeInHierarchy)
        {
            if (GameManager.gameMode == GameManager.GAMEMODE.ONLINE && !GameManager.isFriendRoom)
            {
                int win = 2;
                if (GameManager.numberPlayer == 2)
                {
                    win = ResourcesManager.Instance.twoWinCoin;
                }
                else if (GameManager.numberPlayer == 3)
                {
                    win = ResourcesManager.Instance.threeWinCoin;
                }
                else if (GameManager.numberPlayer == 4)
                {
                    win = ResourcesManager.Instance.fourWinCoin;
                }

                if (OnlineController.Instance.joinType == SelectPlayerPopup.CreateType.SAFE)
                {
                    win = ResourcesManager.Instance.safeBetValue * 2;
                }
                else if (OnlineController.Instance.joinType == SelectPlayerPopup.CreateType.STANDARD)
                {
                    win = ResourcesManager.Instance.standardValue * 2;
                }
                else if (OnlineController.Instance.joinType == SelectPlayerPopup.CreateType.HIGHROLLER)
                {
                    win = ResourcesManager.Instance.highRollerValue * 2;
                }
                GameManager.Instance.AddCoin(win, () =>
                {
                    StartCoroutine(HomeManager.Instance.ShowCoinFx());
                });
            }
            if (GameManager.gameMode == GameManager.GAMEMODE.OFFLINE)
            {
                int win = BetPopup.Instance.SelectedBet();
                if (win > 0)
                {
                    GameManager.Instance.AddCoin(win * 2, () =>
                    {
                        StartCoroutine(HomeManager.Instance.ShowCoinFx());
                    });
                }
            }
        }
        canvas.enabled = false;
        firstwinnerFx.SetActive(false);
        secondFx.SetActive(false);
        thirdFx.SetActive(false);
        fourFx.SetActive(false);
        GameManager.Instance.Quit();
    }
    public void Show(List<Sprite> avatars, List<string> names, bool winner, int rank)
    {
        if (avatars == null || avatars.Count == 0 || names.Count == 0) return;
        canvas.enabled = true;
        if (winner)
        {
            first.SetActive(false);
            loseImage.SetActive(false);
            winnerImage.SetActive(true);

            StartCoroutine(ShowFirstWinnerFx());
            firstwinner.SetActive(true);
            firstWinnerAvatar.sprite = avatars[0];
        }
        else
        {
            first.SetActive(true);
            loseImage.SetActive(true);
            winnerImage.SetActive(false);
            firstwinner.SetActive(false);
            firstwinnerFx.SetActive(false);

            firstAvatar.sprite = avatars[0];
            firstName.text = names[0];
        }
        if (avatars.Count > 1)
        {
            secondName.text = names[1];
            secondAvatar.sprite = avatars[1];

            if (rank == 1)
            {
                StartCoroutine(ShowLoseFx(secondFx));
            }
        }
        if (avatars.Count > 2)
        {
            thirdName.text = names[2];
            thirdAvatar.sprite = avatars[2];
            if (rank == 2)
            {
                StartCoroutine(ShowLoseFx(thirdFx));
            }
        }
        if (avatars.Count > 3)
        {
            fourthName.text = names[3];
            fourthAvatar.sprite = avatars[3];
            if (rank == 3)
            {
                StartCoroutine(ShowLoseFx(fourFx));
            }
        }

        if (avatars.Count == 2)
        {
            second.GetComponent<RectTransform>().anchoredPosition = vThirdPosition;
            third.SetActive(false);
            fourth.SetActive(false);
        }
        else if (avatars.Count == 3)
        {
            second.GetComponent<RectTransform>().anchoredPosition = vSecondPosition;
            third.GetComponent<RectTransform>().anchoredPosition = vFourthPosition;
            third.SetActive(true);
            fourth.SetActive(false);
        }
        else if (avatars.Count == 4)
        {
            second.GetComponent<RectTransform>().anchoredPosition = vSecondPosition;
            third.GetComponent<RectTransform>().anchoredPosition = vThirdPosition;
            fourth.GetComponent<RectTransform>().anchoredPosition = vFourthPosition;
            third.SetActive(true);
            fourth.SetActive(true);
        }
    }
    public bool IsShowing()
    {
        return canvas.enabled;
    }
    IEnumerator ShowFirstWinnerFx()
    {
        yield return new WaitForSeconds(0.2f);
        firstwinnerFx.SetActive(true);
    }
    IEnumerator ShowLoseFx(GameObject fx)
    {
        yield return new WaitForSeconds(0.2f);
        fx.SetActive(true);
    }
}
