/*
 * Data holder pairing an x and z position with a track id and a step count.
 */
using UnityEngine;
using CALVINEX;

public class ThornPosition {
    public float x;
    public float z;
    public int trackID;
    public int stepCount;

    public ThornPosition(float newX, float newZ, int newID, int newCount) {
        x = newX;
        z = newZ;
        trackID = newID;
        stepCount = newCount;
    }
}
