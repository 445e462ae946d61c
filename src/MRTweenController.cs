using UnityEngine;

/// <summary>
/// Plays this object's tweens from the start when the title screen's start button is pressed.
/// </summary>
public class MRTweenController : MonoBehaviour
{
    public void ButtonClick()
    {
        foreach (UITweener tween in GetComponents<UITweener>())
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
