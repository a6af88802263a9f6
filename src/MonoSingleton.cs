using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
///
///  As a note, this is made as MonoBehaviour because we need Coroutines.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance = null;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null through Unity's overloaded equality, so
            // the lookup runs again after the old object is gone.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;

                // With no instance in the scene, a new GameObject named after the type is created
                // with the component attached.
                if (_instance == null)
					_instance = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
            }

            return _instance;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
}
