/*
 * Confirmation dialog for the bet chosen in BetPopup. Show animates the board in and writes the
 * stakes, and Hide animates it out and returns to the home screen. Confirm starts a four-player
 * offline game and takes the bet from the coins. Show and Hide share one effect slot, so each call
 * stops any running animation before starting its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// "BET FOR THIS GAME"
/// </summary>
public class ConfirmBetPopup : Singleton<ConfirmBetPopup>
{
    public Text descText;

    private GameObject firstChild;
    private float fLastTimer = 1.0f;
    private Coroutine effect;

    // Use this for initialization
    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (firstChild.activeInHierarchy == true)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                    Hide();
            }
        }
    }

    public void Show()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(ShowEffect());

        int bet = BetPopup.Instance.SelectedBet();
        // For a bet of 100 the text reads that a win gives 200 coins and a loss costs 100.
        descText.text = "Are you sure you want to bet <color=yellow>" + bet + "</color> coins for this game?" +
            "\nIf you win, you'll receive <color=yellow>" + bet * 2 + "</color> coins." + " Either lose <color=yellow>" + bet +
            "</color> coins.";
    }

    public void Hide()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(HideEffect());
        HomeManager.Instance.Show();
    }

    IEnumerator ShowEffect()
    {
        firstChild.SetActive(true);
        Transform board = firstChild.transform.GetChild(0);
        float fTimer = 0f;

        // Scale is sin(t) times 1.18, with t rising by 7 times deltaTime each step from 0 to just
        // under 2.2, so the board overshoots to 1.18 near t of 1.57 and settles near 0.95.
        while (fTimer < 2.2f)
        {
            float fScale = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(fScale, fScale);
            fLastTimer = fTimer;
            fTimer += Time.deltaTime * 7f;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator HideEffect()
    {
        Transform board = firstChild.transform.GetChild(0);

        // Starting from the last t that Show reached lets a Hide that interrupts Show shrink from
        // the current size; before any Show it starts at 1.0.
        float fTimer = fLastTimer;

        while (fTimer > 0)
        {
            float fScale = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(fScale, fScale);
            fTimer -= Time.deltaTime * 9f;
            yield return new WaitForFixedUpdate();
        }

        firstChild.SetActive(false);
    }

    public void Confirm()
    {
        GameManager.gameMode = GameManager.GAMEMODE.OFFLINE;
        GameManager.numberPlayer = 4;
        GameManager.Instance.ServerReady();
        // The panel is hidden without the animation. The bet is taken only when it is positive,
        // and the counting coroutine runs on this popup once AddCoin calls back.
        firstChild.SetActive(false);

        int bet = BetPopup.Instance.SelectedBet();
        if (bet > 0)
        {
            GameManager.Instance.AddCoin(-bet, delegate ()
            {
                StartCoroutine(HomeManager.Instance.Counting());
            });
        }
    }
}
