/*
 * Turns a list of center points into control points that hold a heading and a crease angle, and
 * draws them as editor gizmos along with lane lines between neighbouring points. Angles are
 * radians from Atan2(x, z) in the XZ plane, so rotating Vector3.forward about the up axis by that
 * angle points along the measured direction; heights are ignored. Start computes the control
 * points once, and the gizmo drawer computes them if they are still missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MRTrackSpline2 : MonoBehaviour {
    public int numLanes;
    public float laneSpacing;
    public List<Vector3> centerPoints;

    /// <summary>
    /// Parallel to centerPoints; it goes stale when centerPoints changes and is only rebuilt when
    /// ComputeControlPoints runs again.
    /// </summary>
    private TrackControlPoint[]         controlPoints;

    public class TrackControlPoint {
        public Vector3 position;

        /// <summary>
        /// Heading toward the next point, or from the previous point at the last one, in radians.
        /// </summary>
        public float angle;

        /// <summary>
        /// Direction halfway between the incoming and outgoing segments; the gizmo line across the
        /// track is drawn perpendicular to it.
        /// </summary>
        public float creaseAngle;

        public TrackControlPoint( Vector3 pos, float a, float c ) {
            position    = pos;
            angle       = a;
            creaseAngle = c;
        }
    }

    #region Life Cycle
    void Start () {
        ComputeControlPoints();
    }
    #endregion
    #region Public Function
    public void ComputeControlPoints() {
        Vector3[] points = centerPoints.ToArray();

        controlPoints = new TrackControlPoint[points.Length];

        for (int i=0; i<points.Length; i++) {
            bool first = i == 0;
            // A single point is both first and last and keeps angles of 0.
            bool last = i + 1 == points.Length;

            Vector3 currentPoint = points[i];
            float angle = 0f, creaseAngle = 0f;

            if (first) {
                // first point
                if (!last) {
                    Vector3 nextPoint = points[i + 1];
                    float nextX = nextPoint.x - currentPoint.x;
                    float nextZ = nextPoint.z - currentPoint.z;
                    // At either end, heading and crease are equal because only one segment touches
                    // the point.
                    angle = creaseAngle = Mathf.Atan2(nextX, nextZ);
                }
            } else if (last) {
                // last point
                Vector3 prevPoint = points[i - 1];
                float prevX = currentPoint.x - prevPoint.x;
                float prevZ = currentPoint.z - prevPoint.z;
                angle = creaseAngle = Mathf.Atan2(prevX, prevZ);
            } else {
                Vector3 prevPoint = points[i - 1];
                Vector3 nextPoint = points[i + 1];
                float prevX = currentPoint.x - prevPoint.x;
                float prevZ = currentPoint.z - prevPoint.z;
                float nextX = nextPoint.x - currentPoint.x;
                float nextZ = nextPoint.z - currentPoint.z;

                Vector2 prevDir = new Vector2(prevX, prevZ).normalized;
                Vector2 nextDir = new Vector2(nextX, nextZ).normalized;
                // Averaging the unit directions gives the bisector: incoming along +Z and outgoing
                // along +X average to (0.5, 0.5), so the crease is 45 degrees while the heading is
                // 90. Opposite directions average to zero, for which Atan2 gives 0.
                float avgX = (prevDir.x + nextDir.x) / 2f;
                float avgZ = (prevDir.y + nextDir.y) / 2f;
                angle = Mathf.Atan2(nextX, nextZ);
                creaseAngle = Mathf.Atan2(avgX, avgZ);
            }

            controlPoints[i] = new TrackControlPoint(currentPoint, angle, creaseAngle);
        }



    }

    void OnDrawGizmos() {
        if (controlPoints == null) {
            // In the editor this can run before Start, so the points are computed on demand.
            ComputeControlPoints();
        }

        for (int i=0; i<controlPoints.Length; i++) {
            TrackControlPoint tcp = controlPoints[i];
            Vector3 pos = tcp.position;
            Quaternion angle = Quaternion.AngleAxis(tcp.angle * Mathf.Rad2Deg, Vector3.up);
            Quaternion creaseAngle = Quaternion.AngleAxis(tcp.creaseAngle * Mathf.Rad2Deg, Vector3.up);

            // Draw gizmo arrows
            Gizmos.color = new Color(1f, 0.5f, 0, 1);
            Gizmos.DrawLine(pos, pos + (angle * Vector3.forward));

            // Draw gizmo crease lines
            Gizmos.color = new Color(0, 1, 0, 1);
            // The crease line spans 4 units to each side of the point.
            Gizmos.DrawLine(pos + (creaseAngle * (Vector3.left * 4)), pos + (creaseAngle * (Vector3.right * 4)));

            if (i + 1 < controlPoints.Length) {
                TrackControlPoint nextTcp = controlPoints[i + 1];
                Vector3 nextPos = nextTcp.position;
                Quaternion nextAngle = Quaternion.AngleAxis(nextTcp.angle * Mathf.Rad2Deg, Vector3.up);
                Quaternion nextCreaseAngle = Quaternion.AngleAxis(nextTcp.creaseAngle * Mathf.Rad2Deg, Vector3.up);

                for (int l = 0; l < this.numLanes; l++) {
                    // Lane l is offset (l - 2) * 2 units along left, so lane 0 sits 4 units right
                    // of center and lane 2 lies on it. Each lane line joins that offset rotated by
                    // the two points' crease angles.
                    Vector3 offset = Vector3.left * ((l - 2) * 2f);
                    Vector3 currentLaneOffset = creaseAngle * offset;
                    Vector3 nextLaneOffset = nextCreaseAngle * offset;
                    Gizmos.color = new Color(0f, 1f, 1f, 1f);
                    Gizmos.DrawLine(pos + currentLaneOffset, nextPos + nextLaneOffset);
                }
            }


        }
    }
    #endregion
}
