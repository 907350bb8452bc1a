/*
 * Runs the online-mode selection panel. Show fills each stake tier's bet label and doubled win
 * label from ResourcesManager, then scales the panel in. Hide scales it out and shows the home
 * screen. Each Play method sends the player to the shop if their saved coins are short; otherwise
 * it sets online mode, shows a waiting message, hides the panel, joins the matching room and logs
 * an analytics event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class OnlineBetPopup : Singleton<OnlineBetPopup> {

	public Text safeBetText;
	public Text safeWinText;
	public Text standardBetText;
	public Text standardWinText;
	public Text highBetText;
	public Text highWinText;

	/// <summary>
	/// Panel root, taken as this object's first child. Its own first child is the board the effects
	/// scale.
	/// </summary>
	GameObject firstChild;
	float fLastTimer = 1f;
	Coroutine effect;

	private void Start() {
		firstChild = gameObject.transform.GetChild(0).gameObject;
		firstChild.SetActive(false);
	}


	private void Update() {
		// Only acts while the panel is visible, so the key cannot reopen the home screen from
		// elsewhere.
		if(firstChild.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape) && (Application.platform == RuntimePlatform.Android) ) {
			Hide();
		}
	}

	public void PlayTournament() {
		GameManager.Instance.ServerPrepare();
		GameManager.gameMode = GameManager.GAMEMODE.ONLINE;
		WaitingPopup.Instance.Show("Waiting for other player...");

		firstChild.SetActive(false);
		OnlineController.Instance.UnoJoinTournamentRoom();
		Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayMultiplayer", "Tournament", 1);
	}

	public void PlaySafe() {
		// A stake above the saved coins (0 if none are stored) opens the shop instead of joining.
		// A stake equal to the coins is allowed.
		if( ResourcesManager.Instance.safeBetValue > PlayerPrefs.GetInt(GameManager.COIN, 0)) {
			ShopPopup.Instance.Show(0);
			firstChild.SetActive(false);
			return;
		}
		GameManager.Instance.ServerPrepare();
		GameManager.gameMode = GameManager.GAMEMODE.ONLINE;
		WaitingPopup.Instance.Show("Waiting for other player...");

		firstChild.SetActive(false);
		OnlineController.Instance.UnoJoinSafeRoom();
		Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayMultiplayer", "SafeBet", 1);
	}
	public void Playstandard() {
		if( ResourcesManager.Instance.standardValue > PlayerPrefs.GetInt(GameManager.COIN, 0)) {
			ShopPopup.Instance.Show(0);
			firstChild.SetActive(false);
			return;
		}
		GameManager.Instance.ServerPrepare();
		GameManager.gameMode = GameManager.GAMEMODE.ONLINE;
		WaitingPopup.Instance.Show("Waiting for other player...");

		firstChild.SetActive(false);
		OnlineController.Instance.UnoJoinStandardRoom();
		Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayMultiplayer", "StandardBet", 1);
	}
	public void PlayHighRoller() {
		if( ResourcesManager.Instance.highRollerValue > PlayerPrefs.GetInt(GameManager.COIN, 0)) {
			ShopPopup.Instance.Show(0);
			firstChild.SetActive(false);
			return;
		}
		GameManager.Instance.ServerPrepare();
		GameManager.gameMode = GameManager.GAMEMODE.ONLINE;
		WaitingPopup.Instance.Show("Waiting for other player...");

		firstChild.SetActive(false);
		OnlineController.Instance.UnoJoinHighRollerRoom();
		Firebase.Analytics.FirebaseAnalytics.LogEvent("PlayMultiplayer", "HighRollerBet", 1);
	}


	public void Show(){
		safeBetText.text = "Bet\n" + ResourcesManager.Instance.safeBetValue;
		// Win shows twice the stake, e.g. a bet of 100 shows Win 200.
		safeWinText.text = "Win\n" + ResourcesManager.Instance.safeBetValue * 2;

		standardBetText.text = "Bet\n" + ResourcesManager.Instance.standardValue;
		standardWinText.text = "Win\n" + ResourcesManager.Instance.standardValue*2;

		highBetText.text = "Bet\n" + ResourcesManager.Instance.highRollerValue;
		highWinText.text = "Win\n" + ResourcesManager.Instance.highRollerValue*2;
		// Stopping the running effect first keeps show and hide from scaling the board at the same
		// time.
		if (effect != null) StopCoroutine(effect);
		effect = StartCoroutine(ShowEffect());
	}
	public void Hide() {
		if (effect != null) StopCoroutine(effect);
		effect = StartCoroutine(HideEffect());
		HomeManager.Instance.Show();
	}

	IEnumerator ShowEffect() {
		firstChild.SetActive(true);
		Transform board = firstChild.transform.GetChild(0);
		float fTimer = 0;
		// The timer gains 7 per second, so this lasts about 0.31 s. Scale peaks at 1.18 near pi/2
		// and ends near 0.95.
		while(fTimer < 2.2f ) {
			float f = Mathf.Sin(fTimer) * 1.18f;
			board.localScale = new Vector2(f, f);
			// Set before the increment, so it holds the timer of the scale last applied.
			fLastTimer = fTimer;
			fTimer += Time.deltaTime * 7;
			yield return new WaitForFixedUpdate();
		}
	}
	IEnumerator HideEffect() {
		Transform board = firstChild.transform.GetChild(0);
		// Resumes from the show's last timer (1 if never shown), so the board shrinks from its
		// current size.
		float fTimer = fLastTimer;
		while(fTimer > 0) {
			float f = Mathf.Sin(fTimer) * 1.18f;
			board.localScale = new Vector2(f, f);
			fTimer -= Time.deltaTime * 9;
			yield return new WaitForFixedUpdate();
		}
		firstChild.SetActive(false);
	}
}
