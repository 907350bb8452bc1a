using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class HelpPopup : Singleton<HelpPopup>
{
    private GameObject firstChild;
    private System.Action callback;

    private float fLastTimer = 1;
    private Coroutine effect;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    void Update()
    {
        if (firstChild.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
        {
#if UNITY_ANDROID
            if (Application.platform == RuntimePlatform.Android)
            {
                Hide();
            }
#endif
        }
    }

    public void Show(System.Action callback = null)
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(ShowEffect());
        if (callback != null)
        {
            this.callback = callback;
        }
        else this.callback = null;
    }

    public void Hide()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(HideEffect());
        if (callback != null)
        {
            callback();
        }
        callback = null;
    }

    IEnumerator ShowEffect()
    {
        firstChild.SetActive(true);
        Transform board = firstChild.transform.GetChild(0);
        float fTimer = 0;
        while (fTimer < 2.2f)
        {
            float f = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(f, f);
            fLastTimer = fTimer;
            fTimer += Time.deltaTime * 7;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator HideEffect()
    {
        Transform board = firstChild.transform.GetChild(0);
        float fTimer = fLastTimer;
        while (fTimer > 0)
        {
            float f = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(f, f);
            fTimer -= Time.deltaTime * 9;
            yield return new WaitForFixedUpdate();
        }
        firstChild.SetActive(false);
    }
}
