using UnityEngine;

/// <summary>
/// Relays an animation event of the model it sits on (the clip calls OnAnimationEvent) to the
/// scripts listening on Events.
/// </summary>
public class MRAnimationEffect : MonoBehaviour
{
    public delegate void AnimationEffectEvent();
    public event AnimationEffectEvent Events;

    public void OnAnimationEvent()
    {
        if (enabled && Events != null)
        {
            Events();
        }
    }
}
