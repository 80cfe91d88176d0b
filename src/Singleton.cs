/*
 * Lazily finds or creates one instance of component T, keeps a created one alive across scene
 * loads, and stops handing it out once any instance is destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    public static T instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }
            lock (_lock)
            {
                if (_instance == null)
                {
                    // An existing T in the loaded scenes is reused. With more than one found, the
                    // first is returned as is, and only when none exists is a new GameObject
                    // built.
                    _instance = (T)FindObjectOfType(typeof(T));
                    if ( FindObjectsOfType(typeof(T)).Length > 1 )
                    {
                        return _instance;
                    }
                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) "+ typeof(T).ToString();
                        DontDestroyOnLoad(singleton);
                    }
                }
                return _instance;
            }
        }
    }

    virtual public void OnDestroy()
    {
        // The flag is static per closed type T and is never reset, so after the first OnDestroy
        // every later instance call returns null.
        applicationIsQuitting = true;
    }
}
