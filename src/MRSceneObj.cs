using UnityEngine;

/// <summary>
/// The scene's object directory: screens look scene objects up by name through it. Each scene that
/// has one registers it in Awake; Instance is null in a scene without one.
/// </summary>
public class MRSceneObj : MonoBehaviour
{
    public static MRSceneObj Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Searches under this object first (inactive objects too), then the active objects of the
    /// scene; null when the scene has no such object.
    /// </summary>
    public GameObject Find(string name)
    {
        GameObject go = MRHelper.FindInChildren(gameObject, name, true);
        return go != null ? go : GameObject.Find(name);
    }
}
