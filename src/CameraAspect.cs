using UnityEngine;

/// <summary>
/// Marks the menu's UI camera (MRUIStage looks it up); the scripts read nothing from it.
/// </summary>
public class CameraAspect : MonoBehaviour
{
}
