/*
 * Event log popup with the same grow-and-shrink board animation as the other popups. Show and Hide
 * share one effect slot and stop any running animation before starting their own. AddEvent appends
 * a line to the log text whether or not the popup is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Events log popup
/// Open and Hide effect is here
/// </summary>
public class EventsPopup : Singleton<EventsPopup>
{
    public Text descText;
    public ScrollRect eventView;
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
            if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.WindowsPlayer)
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

    public void Hide()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(HideEffect());
    }

    IEnumerator ShowEffect()
    {
        firstChild.SetActive(true);
        Transform board = firstChild.transform.GetChild(0);
        float fTimer = 0f;

        // t climbs from 0 at 7 times deltaTime per step, and sin(t) times 1.18 peaks at 1.18
        // before ending near 0.95 just under 2.2.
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

        // Hide shrinks from the last t that Show reached, so interrupting the show animation
        // reverses it from the current scale, at 9 times rather than 7 times deltaTime per step.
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
    public void AddEvent(string sEvent){
        // Each entry is prefixed with a newline, so the first one follows an empty line when the
        // text starts empty; ScrollToBottom is called after every append.
        descText.text += "\n" + sEvent;
        eventView.ScrollToBottom();
    }
}
