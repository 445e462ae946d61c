/*
 * Defines two serializable data holders for track setup that can be edited in the Unity inspector.
 * MRTrackPiece hides its piece index and mesh from the inspector while still serializing them.
 */
using UnityEngine;

/// <summary>
/// Track resource contains skybox and corresponding light parameters.
/// </summary>
[System.Serializable]
public class MRTrackResource
{
    public GameObject prefab;
    public GameObject SkyBox;
    public Color AmbientColor;
    public float AmbientIntensity;
    public Color FogColor;
    public int Index;
}

[System.Serializable]
public class MRTrackPiece
{
    public GameObject prefab;
    public GameObject trackPiece;
    public int levelIndex;

    [HideInInspector()]
    public int PieceIndex;

    [HideInInspector()]
    public Mesh mesh;
}
