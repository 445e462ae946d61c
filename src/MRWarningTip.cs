using UnityEngine;

/// <summary>
/// The warning sign over a runner's head: its children show only while NeedWarning is set.
/// </summary>
public class MRWarningTip : MonoBehaviour
{
    private bool _needWarning;

    public bool NeedWarning
    {
        get { return _needWarning; }
        set
        {
            _needWarning = value;
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(value);
            }
        }
    }

    public void MRStart()
    {
        NeedWarning = false;
    }
}
