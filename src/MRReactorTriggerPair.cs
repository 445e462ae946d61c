/*
 * Pairs a trigger with its reactor components and tracks whether it has fired and ended, copying
 * both flags onto the trigger. Callers test the runner's travelled length with CheckActive and
 * CheckInactive, then call StartTrigger or StopTrigger. Reset clears both flags for reuse.
 */
using System;
using UnityEngine;

public class MRReactorTriggerPair {
    public MRTrigger trigger;
    public bool triggered;
    public bool endTriggered;
    public MRTriggerReactor[] reactors;

    public MRReactorTriggerPair(MRTrigger trg, MRTriggerReactor[] objs) {
        trigger = trg;
        reactors = objs;
    }

    public void Reset ( ) {
        trigger.triggered = triggered = false;
        trigger.endTriggered = endTriggered = false;

        if (trigger.triggerType == TriggerType.PickupRandom) {
            // Random.Range with int bounds excludes the maximum, so this picks 1 or 2.
            trigger.curType = (TriggerType)UnityEngine.Random.Range(1, 3);
        }
    }

    public bool CheckActive( MRRunnerController controller, bool isForward = true) {
        if (isForward) {
            return controller.Runner.MoveUtility.moveLength > trigger.triggerLength;    
        }
        else {
            return controller.Runner.MoveUtility.moveLength < trigger.triggerLength;
        }
        
    }

    public bool CheckInactive( MRRunnerController controller, bool isForward = true) {
        if (isForward) {
            // Example: triggerLength 500 and checkLength 100 make the pair inactive moving forward
            // past 600, or moving backward below 400.
            return controller.Runner.MoveUtility.moveLength > (trigger.triggerLength + trigger.checkLength);
        }
        else {
            return (controller.Runner.MoveUtility.moveLength + trigger.checkLength) < (trigger.triggerLength);
        }
    }

    public void StartTrigger() {
        trigger.triggered = triggered = true;
        if (trigger.triggerType != TriggerType.Pickup) {

            MRScene.Instance.triggerByReactors(this.reactors, trigger.intervalTime);
        }
        // The trigger's default of -1 leaves the camera untouched.
        if (trigger.cameraEffect >= 0) {
            MRScene.Instance.camreaEffect(trigger.cameraEffect);
            MRScene.Instance.cameraEffectMode(trigger.cameraMode);
        }
    }

    public void StopTrigger() {
        trigger.endTriggered = endTriggered = true;
    }
}
