/*
 * Base MonoBehaviour whose virtual OnTime does nothing unless a subclass overrides it.
 */
using UnityEngine;

public abstract class MRTimeReactor : MonoBehaviour {
    #region Public Function
    public virtual void OnTime()
    {
    }
    #endregion
}
