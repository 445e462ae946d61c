using UnityEngine;

/// <summary>
/// One live component of type T. Instance finds the component already in the scene, or makes a
/// GameObject named after T that holds it; either way the object is kept across scene loads. A
/// second copy (e.g. from reloading a scene that holds one) destroys its own object in Awake.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    // Awake registers the new component and keeps its object.
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    public virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            // Inactive, the copy gets no Start or Update before it goes at the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
            return;
        }
        _instance = this as T;
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
