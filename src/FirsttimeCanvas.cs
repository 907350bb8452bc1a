/*
 * Shows a welcome canvas only on the first run, using the PlayerPrefs key FirstGame as the flag,
 * and destroys itself on later runs; Continue grants 50 coins and closes it.
 */
using UnityEngine;

public class FirsttimeCanvas : MonoBehaviour
{
    bool isLogin = false;
    // Use this for initialization
    void Awake()
    {
        if (PlayerPrefs.GetInt("FirstGame", 0) == 0)
        {
            // The flag is saved at once, so quitting before pressing Continue still skips the
            // canvas on the next run.
            PlayerPrefs.SetInt("FirstGame", 1);
            GetComponent<Canvas>().enabled = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {

    }

    void Update()
    {
        if (isLogin == true)
        {
        }
    }

    public void LoginFacebook(){
        ProfileManager.Instance.LoginFacebook();
    }

    public void Continue()
    {
        GameManager.Instance.AddCoin(50, delegate ()
        {
            // Counted on home, as this canvas and its coroutines are destroyed.
            HomeManager.Instance.StartCoroutine(HomeManager.Instance.Counting());
        });
        Destroy(gameObject);
    }
}
