/*
 * Base MonoBehaviour whose virtual OnTriggered does nothing unless a subclass overrides it.
 */
using UnityEngine;

public abstract class MRTriggerReactor : MonoBehaviour {
    #region Public Function
    public virtual void OnTriggered()
    {
    }
    #endregion
}
