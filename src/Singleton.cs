using UnityEngine;

/// <summary>
/// Base of every manager and popup: Instance is the scene's one object of that type, found again
/// once the scene that held the last one is gone.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
