using UnityEngine;

/// <summary>
/// Marks a track piece whose lightmaps are set by hand; the track spline looks for it.
/// </summary>
public class SetLightmapsManually : MonoBehaviour
{
}
