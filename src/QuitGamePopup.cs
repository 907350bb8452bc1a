/*
 * Shows and hides a popup by activating its first child and scaling that child's own first child,
 * the board, along a sine curve. Show and Hide share one coroutine slot, so each call stops the
 * running animation, and Hide starts from the point Show reached. On Android, Escape hides a
 * visible popup.
 */
using System.Collections;
using UnityEngine;
public class QuitGamePopup : Singleton<QuitGamePopup>
{
    private GameObject firstChild;
    /// <summary>
    /// HideEffect starts from this phase. Before any Show it is 1, giving a board scale of about
    /// 0.99.
    /// </summary>
    private float fLastTimer = 1f;
    private Coroutine effect;
    private void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }
    private void Update()
    {
        if (firstChild.activeInHierarchy)
        {
            if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
            {
                Hide();
            }
        }
    }
    public void Show()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(ShowEffect());
    }
    public bool IsShowing()
    {
        return firstChild.activeInHierarchy;
    }
    public void Hide()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(HideEffect());
    }
    public void Quit()
    {
        GameManager.Instance.Quit();
        Hide();
    }
    public void Resume()
    {
        Hide();
    }
    IEnumerator ShowEffect()
    {
        firstChild.SetActive(true);
        var board = firstChild.transform.GetChild(0);
        var fTimer = 0f;
        while (fTimer < 2.2f)
        {
            // The phase rises past pi/2, where the scale peaks at 1.18, and ends near 2.2, where
            // the scale is about 0.95. The board therefore overshoots and then settles.
            var f = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(f, f);
            fLastTimer = fTimer;
            fTimer += Time.deltaTime * 7f;
            yield return new WaitForFixedUpdate();
        }
    }
    IEnumerator HideEffect()
    {
        var board = firstChild.transform.GetChild(0);
        var fTimer = fLastTimer;
        while (fTimer > 0f)
        {
            var f = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(f, f);
            fTimer -= Time.deltaTime * 9f;
            yield return new WaitForFixedUpdate();
        }
        // The panel deactivates only once the phase reaches zero, so IsShowing stays true while
        // the hide animation runs.
        firstChild.SetActive(false);
    }
}
