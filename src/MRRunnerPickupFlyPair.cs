/*
 * Pairs the runner of a fly-bird NPC controller with one fly pickup so that the pickup's own
 * collision test can run against that runner, gated by an enabled flag.
 */
using UnityEngine;

public class MRRunnerPickupFlyPair {
	public MRRunner runner;
	public MRNPCController_FlyBird controller;
	public MRPickupFly pickup;
	public MRTrigger trigger;
	public bool enabled;
	
	public MRRunnerPickupFlyPair(MRNPCController_FlyBird controller,MRPickupFly pickup,MRTrigger trigger = null){
		this.controller = controller;
		// The runner is read from the controller once here and is not refreshed afterwards.
		runner = controller.Runner;
		this.pickup = pickup;
		this.trigger = trigger;
		
		this.enabled = true;
	}
	
	//check if runner collides with the pickup
	public bool CheckCollision(){
		// A disabled pair returns false without calling the pickup's test.
		return enabled && pickup.CheckCollision (runner);
	}
}
