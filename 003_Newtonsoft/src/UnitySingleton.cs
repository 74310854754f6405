using UnityEngine;

/// <summary>
/// One instance of T for the whole game: found in the scene or created on first access, and kept
/// across scene loads.
/// </summary>
public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
                if (s_instance == null)
                {
                    s_instance = new GameObject { name = typeof(T).Name }.AddComponent<T>();
                }
                DontDestroyOnLoad(s_instance.gameObject);
            }
            return s_instance;
        }
    }
}
