using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a callback after a delay in seconds (scaled time), as a coroutine of the owner: it stops
/// when the owner is destroyed or deactivated, like the owner's other coroutines.
/// </summary>
public static class MRTimerEvent
{
    public static void SetTimer(MonoBehaviour owner, float time, TimerEventCallback callback)
    {
        owner.StartCoroutine(Wait(time, callback));
    }

    private static IEnumerator Wait(float time, TimerEventCallback callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }
}
