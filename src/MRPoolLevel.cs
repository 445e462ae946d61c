using UnityEngine;

/// <summary>
/// Holds pre-built objects of a level (e.g. the in-game GUI) as children, found by name.
/// </summary>
public class MRPoolLevel : MonoBehaviour
{
    public GameObject Find(string name)
    {
        return MRHelper.FindInChildren(gameObject, name, true);
    }
}
