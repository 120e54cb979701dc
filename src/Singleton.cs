/*
 * Lazily resolves one MonoBehaviour of type T for each closed generic type. It reuses a scene
 * object if one exists, and otherwise creates a persistent GameObject that holds one. After any
 * such instance has been destroyed, it returns null.
 */
using UnityEngine;
using System;

public class Singleton<T>  : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get {
            if (applicationIsQuitting) {
                return null;
            }

            lock(_lock)
            {
                if( _instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When there are duplicates, it logs an error and returns whichever object
                    // FindObjectOfType found.
                    if( FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("More than one singleton of Type"+typeof(T));
                        return _instance;
                    }
                    if (_instance == null) {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton); 
                    }
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Subclasses that override this must call the base version, or the quitting flag is never set.
    /// </summary>
    public virtual void OnDestroy() {
        applicationIsQuitting = true;
    }
}
