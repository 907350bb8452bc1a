/*
 * Shows a rating prompt with the same sine scale-in and scale-out as the other popups. Show stores
 * an optional callback. Hide, reached through Escape on Android, a direct call, or Rate after
 * ProfileManager handles the rating, starts the hide effect and calls that callback once.
 */
using UnityEngine;
using System.Collections;
using System;

public class RatePopup : Singleton<RatePopup> {

	private GameObject firstChild;

    Action callback;
	float fLastTimer = 1f;
	Coroutine effect;

	// Use this for initialization
	void Start () {
		firstChild = transform.GetChild (0).gameObject;
		firstChild.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		if (firstChild.activeInHierarchy) {
			if (Input.GetKeyUp (KeyCode.Escape))
			if (Application.platform == RuntimePlatform.Android)
				Hide ();
		}
	}

	public void Show(Action callback = null) {
		if (effect != null) StopCoroutine(effect);
		effect = StartCoroutine (ShowEffect ());

        // Each Show replaces the previous callback; passing null clears it.
        if (callback != null)
            this.callback = callback;
        else
            this.callback = null;
    }

	public void Hide() {
		if (effect != null) StopCoroutine(effect);
		effect = StartCoroutine (HideEffect ());

        // The callback runs when hiding starts, not when the animation ends, and is cleared so a
        // second Hide does not call it again.
        if (callback != null)
            callback();
        callback = null;
    }

    public void Rate()
    {
		ProfileManager.Instance.Rate ();
		Hide ();
    }
    #region effect

	IEnumerator ShowEffect() {
		firstChild.SetActive (true);

		Transform board = firstChild.transform.GetChild(0);

		float fTimer = 0f;
		while (fTimer < 2.2f) {
			float s = Mathf.Sin(fTimer) * 1.18f;

			board.localScale = new Vector2 (s, s);

			fLastTimer = fTimer;

			fTimer += Time.deltaTime * 7;
			yield return new WaitForFixedUpdate ();
		}
	}

	IEnumerator HideEffect() {
		Transform board = firstChild.transform.GetChild(0);

		float fTimer = fLastTimer;
		while (fTimer > 0f) {
			float s = Mathf.Sin(fTimer) * 1.18f;

			board.localScale = new Vector2 (s, s);

			fTimer -= Time.deltaTime * 9;
			yield return new WaitForFixedUpdate ();
		}

		firstChild.SetActive (false);
	}
	#endregion
}
