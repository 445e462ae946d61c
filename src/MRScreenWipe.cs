using System.Collections;
using UnityEngine;

/// <summary>
/// Camera transitions. use is the scene's instance, made on first use when the scene has none.
/// </summary>
public class MRScreenWipe : MonoBehaviour
{
    private static MRScreenWipe _use;

    public static MRScreenWipe use
    {
        get
        {
            if (_use == null)
            {
                _use = new GameObject("MRScreenWipe").AddComponent<MRScreenWipe>();
            }
            return _use;
        }
    }

    void Awake()
    {
        _use = this;
    }

    /// <summary>
    /// Cross-fades from cam1 to cam2 over time seconds; at the end only cam2 is active. Nothing is
    /// drawn, so the fade itself is only the wait.
    /// </summary>
    public IEnumerator CrossFadePro(Camera cam1, Camera cam2, float time)
    {
        cam2.gameObject.SetActive(true);
        yield return new WaitForSeconds(time);
        cam1.gameObject.SetActive(false);
    }
}
