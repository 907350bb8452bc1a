/*
 * Shows a message in the object's first child and hides it when its time runs out. Start hides the
 * child, Show sets the text and a hide time and reveals it, and Update hides it once Time.time
 * reaches that time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message that shows for some seconds.
/// </summary>
public class AlertManager : Singleton<AlertManager>
{
    public Text messageText;

    private float fHideTime = 0f;

    GameObject firstChild;

    void Start()
    {
        firstChild = transform.GetChild(0).gameObject;
        firstChild.SetActive(false);
    }

    void Update()
    {
        if (firstChild.activeSelf && Time.time >= fHideTime)
        {
            firstChild.SetActive(false);
        }
    }

    public void Show(string message, float seconds)
    {
        messageText.text = message;
        fHideTime = Time.time + seconds;
        firstChild.SetActive(true);
    }
}
