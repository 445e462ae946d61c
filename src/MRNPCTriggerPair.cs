/*
 * Pairs an NPC with a lane-change trigger and reports whether the NPC runner's body bounds overlap
 * the trigger's bounds.
 */
using UnityEngine;

public class MRNPCTriggerPair
{
    public MRNPCControllerBase npcController;
    public MRChangeLaneTrigger trigger;
    public bool enabled;

    public MRNPCTriggerPair(MRNPCControllerBase npcController, MRChangeLaneTrigger trigger)
    {
        this.npcController = npcController;
        this.trigger = trigger;
        this.enabled = true;
    }
    public bool CheckCollision()
    {
        if (npcController == null || trigger == null)
            return false;

        // On an extra track the NPC's body is placed at its runner's OtherCenter transform instead
        // of the runner's own transform.
        if (!npcController.IsExtraTrack)
        {
            return MRHelper.IntersectsOBB(npcController.Runner.bodyBounds, npcController.Runner.transform, trigger.transform, trigger.TriggerBounds);
        }
        else
        {
            return MRHelper.IntersectsOBB(npcController.Runner.bodyBounds, npcController.Runner.OtherCenter.transform, trigger.transform, trigger.TriggerBounds);
        }
    }
}
