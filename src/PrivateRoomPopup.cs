/*
 * Shows and hides a popup panel held in the object's first child, which starts inactive. Show and
 * Hide run a sine-based scale animation on the panel's first child, stopping any running one first
 * so that a single animation drives the scale. Hide also brings back the home screen. CreateRoom
 * and JoinRoom close the panel at once and open the next popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrivateRoomPopup : Singleton<PrivateRoomPopup>
{
    private GameObject firstChild;
    float fLastTimer = 1f;
    Coroutine effect;
    
    // Use this for initialization
    void Start()
    {
        firstChild = transform.GetChild (0).gameObject;
        firstChild.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (firstChild.activeInHierarchy)
        {
            // On Android the back button arrives as KeyCode.Escape and closes the open panel.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    Hide();
                }
            }
        }
    }

    public void Show()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(this.ShowEffect());
    }
    
    public void Hide()
    {
        if (effect != null) StopCoroutine(effect);
        effect = StartCoroutine(this.HideEffect());
        HomeManager.Instance.Show();
    }

    public void CreateRoom()
    {
        firstChild.SetActive(false);
    
        SelectPlayerPopup.Instance.Show(SelectPlayerPopup.CreateType.FRIEND);
    }
    
    public void JoinRoom()
    {
        firstChild.SetActive(false);
        
        JoinPrivateRoomPopup.Instance.Show ();
    }
    
    private IEnumerator ShowEffect()
    {
        firstChild.SetActive(true);

        Transform board = firstChild.transform.GetChild(0);
        
        float fTimer = 0f;
        // Scale is sin(t)·1.18 with t rising by 7 per second. It overshoots to 1.18 near t = 1.57
        // and settles near 0.95 as t approaches 2.2; fLastTimer keeps the last t used.
        while (fTimer < 2.2f)	//Remaining
        {
            float fBoard = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(fBoard, fBoard);

            fLastTimer = fTimer;
            fTimer += Time.deltaTime * 7f;
            
            yield return new WaitForFixedUpdate();
        }
    }
    
    private IEnumerator HideEffect()
    {   
        Transform board = firstChild.transform.GetChild(0);
        
        // Runs the curve backwards from where ShowEffect stopped, at 9 per second, and deactivates
        // the panel once t drops to 0 or below.
        float fTimer = fLastTimer;
        while (fTimer > 0f)
        {
            float fboard = Mathf.Sin(fTimer) * 1.18f;
            board.localScale = new Vector2(fboard, fboard);

            fTimer -= Time.deltaTime * 9f;
            yield return new WaitForFixedUpdate();
        }
   
        firstChild.SetActive(false);
    }
}
