/*
 * Wraps the pair of runners that collided in a runners-collided event payload.
 */
using UnityEngine;

public class MRRunnersCollidedEventArgs : MREventArgs
{
    public MRRunnerPair runners;
    public MRRunnersCollidedEventArgs(MRRunnerPair pair):base(GameEvent.RunnersCollided)
    {
        runners = pair;
    }
}
