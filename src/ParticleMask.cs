using UnityEngine;

/// <summary>
/// Added to a shop item's 3D model so that its particles are drawn inside the shop panel; the
/// scripts read nothing from it.
/// </summary>
public class ParticleMask : MonoBehaviour
{
}
