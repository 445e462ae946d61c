/*
 * Places a trigger along a track spline and collects the objects it affects: direct children and
 * extra objects that carry an MRTriggerReactor component. The affected list is built at Start or
 * by SetAffectedObj, and GetReactors maps it to the reactor components. The remaining fields hold
 * trigger state and settings that MRReactorTriggerPair reads and writes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MRTrigger : MonoBehaviour {
    public TriggerType triggerType;
    public TriggerType curType;
    public bool triggered = false;
    public bool endTriggered = false;
    public float triggerLength = 0;
    public PlayerControlType cameraMode;
    /// <summary>
    /// Filled by ComputeAffectedObjects; it holds only objects that had a reactor component when
    /// that last ran.
    /// </summary>
    public GameObject[] _affectedObjects = new GameObject[]{};

    public GameObject[] extraObjects = new GameObject[]{};
    /// <summary>
    /// A negative value means no camera effect is applied when the trigger fires.
    /// </summary>
    public int cameraEffect = -1;
    public float intervalTime = 1;
    public float checkLength = 100;

    private void Start() {
        _affectedObjects = ComputeAffectedObjects();
    }

    public void SetAffectedObj() {
        _affectedObjects = ComputeAffectedObjects();
    }
    #region Private Helper
    private GameObject[] ComputeAffectedObjects() {
        List<GameObject> list = new List<GameObject>();
        // Get children
        for (int i=0; i<this.transform.childCount; i++) {
            // Only direct children are checked, not deeper descendants.
            GameObject child = this.transform.GetChild(i).gameObject;
            MRTriggerReactor reactor = child.GetComponent<MRTriggerReactor>();

            if (reactor != null) {
                list.Add(child);
            }
        }

        // Get extra objects
        foreach ( GameObject obj in this.extraObjects ) {
            // An extra object that is also a child is added a second time.
            MRTriggerReactor reactor = obj.GetComponent<MRTriggerReactor>();
            if (reactor != null) {
                list.Add(obj);
            }
        }


        return list.ToArray();
    }
    #endregion

    #region Public Function
    public MRTriggerReactor[] GetReactors() {
        List<MRTriggerReactor> list = new List<MRTriggerReactor>();
        foreach (GameObject affected in this._affectedObjects) {
            MRTriggerReactor reactor = affected.GetComponent<MRTriggerReactor>();
            if (reactor != null) {
                list.Add(reactor);
            }
        }
        return list.ToArray();
    }

    public void InitPositon( MRTrackSpline _spline ) {
        Transform thisTransform = this.transform;
        float distance = triggerLength;
        if(_spline==null)
        {
            // With no spline passed, the first MRTrackSpline found in the scene is used.
            _spline = FindObjectOfType(typeof(MRTrackSpline)) as MRTrackSpline;
        }
        // Walks the segments until triggerLength falls inside one, then places the trigger that
        // far along the segment's orientation. Example: segment lengths 10 and 20 with
        // triggerLength 25 leave i at 1 with 15 units left, so the trigger sits 15 units forward
        // of vertex 1.
        int i = 0;
        float length = _spline.GetSubLength ( i );
        while ( distance >= length && i < ( _spline.VertexCount ) ) {
            i++;
            distance -= length;
            length = _spline.GetSubLength ( i );
        }
        while ( distance < 0 && i < _spline.VertexCount ) {
            i--;
            distance = _spline.GetSubLength(i) + distance;
            length = _spline.GetSubLength(i);
        }
        thisTransform.position = _spline.GetPosition( i ) + _spline.GetOrientation( i ) * ( distance * Vector3.forward );
    }
    #endregion
    #region Debug
    void OnDrawGizmos() {
        Gizmos.DrawIcon(this.transform.position, "Trigger", false);
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawCube(this.transform.position, new Vector3(8f, 0.5f, 0.5f));
    }

    void OnDrawGizmosSelected() {

        // Recomputed on every draw so the lines follow the current hierarchy while editing.
        GameObject[] list = ComputeAffectedObjects();
        foreach (GameObject affectedObj in list) {
            if (affectedObj != null) {
                Gizmos.color = new Color(1, 0, 0, 1f );
                Gizmos.DrawLine(this.transform.position, affectedObj.transform.position);
                Gizmos.color = new Color(1, 0, 0, 0.25f );
                Gizmos.DrawSphere(affectedObj.transform.position, 0.5f);
            }
        }
    }
    #endregion
}
