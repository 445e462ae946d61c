/*
 * Links the runner of a runner controller to one pickup and answers collision questions about
 * them. Each runner test first filters by straight-line distance and then runs an oriented-box
 * test between a runner bounds and the pickup bounds. The NPC tests box the pickup against an NPC
 * body, and the last test compares this pickup's bounds with every other pair held by the scene.
 */
using UnityEngine;

public class MRRunnerPickupPair{
	public MRRunner runner;
	public MRRunnerController controller;
	public MRPickup pickup;
	public MRTrigger trigger;
	public bool enabled;
	public bool needCheckColliderWithOthers;
	public MRPickupChaser pickChaser;
	
	/// <summary>
	/// These are distance cut-offs checked before the costlier box test; the larger radius serves
	/// the catcher and auto-pick tests, whose bounds are checked against farther pickups.
	/// </summary>
	float _normalPickupCollisionDistance = 10;
	float _coinCatcherCollisionDistance = 40;
	
	public MRRunnerPickupPair(MRRunnerController controller,MRPickup pickup,MRTrigger trigger = null){
		this.controller = controller;
		runner = controller.Runner;
		this.pickup = pickup;
		this.trigger = trigger;
		
		this.enabled = true;
		
		// Only a chaser on the pickup object itself turns on the pair-versus-pair test; a chaser
		// found on the parent below is used by the NPC tests but leaves
		// needCheckColliderWithOthers false.
		this.pickChaser = pickup.GetComponent<MRPickupChaser>();
		needCheckColliderWithOthers = pickChaser != null;
		
		if(pickChaser == null)
		{
			pickChaser = pickup.gameObject.transform.parent.gameObject.GetComponent<MRPickupChaser>();
		}
	}
	// check if runner collides with the pickup
	public bool CheckCollision(){
		if (enabled && pickup.Enabled && Vector3.Distance(controller.transform.position, pickup.transform.position) < _normalPickupCollisionDistance)
		{
			// The last argument passes the vertical gap between the runner and pickup centers to
			// the box test.
			return MRHelper.IntersectsOBB(runner.pickupBounds,runner.CenterTransform,pickup.CenterTransform, pickup.PickupBounds, false,runner.CenterPos.y - pickup.CenterPos.y);
		}
		return false;
	}
	
	public bool CheckCoinCatcherCollision(){
		// This also requires the controller to report that it can catch this pickup type.
		if (enabled && pickup.enabled && Vector3.Distance(controller.transform.position, pickup.transform.position) < _coinCatcherCollisionDistance && controller.CheckCatchedPickup(pickup.pickupType))
		{
			return MRHelper.IntersectsOBB(runner.CoinCatcherBounds,runner.CenterTransform,pickup.CenterTransform, pickup.PickupBounds, false,runner.CenterPos.y - pickup.CenterPos.y);
		}
		return false;
	}
	
	public bool CheckCoinAutoPickCollision(){
		// Only plain coins qualify, and only while the controller's AutoPick is on.
		if (controller.AutoPick && enabled && pickup.enabled && pickup.pickupType == StageObjectType.PICKUP_Coin_01 && Vector3.Distance(controller.transform.position, pickup.transform.position) < _coinCatcherCollisionDistance)
		{
			return MRHelper.IntersectsOBB(runner.AutoPickBounds,runner.CenterTransform,pickup.CenterTransform, pickup.PickupBounds, false,runner.CenterPos.y - pickup.CenterPos.y);
		}
		return false;
	}

	public bool CheckCollisonWithNpc(MRNPCControllerBase npc){
		if (enabled && pickup.Enabled)
		{
            bool collide = MRHelper.IntersectsOBB(pickup.PickupBounds, pickup.CenterTransform, npc.Runner.CenterTransform, npc.Runner.bodyBounds, false, runner.CenterPos.y - pickup.CenterPos.y);
			if (collide)
			{
				if(pickChaser != null)
				{
					// The NPC counts as hitting the pickup unless the chaser is more than one unit
					// ahead of it: chaser at 10.5 and NPC at 10 gives 9.5 < 10, which is a hit,
					// while chaser at 12 gives 11 < 10, which is not.
					if(pickChaser.MoveUtility.moveLength-1f < npc.Runner.MoveUtility.moveLength)
					{
						return true;	
					}
				}
			}
		}
		return false;
	}
	
	public bool CheckCollisionWithNpcPush(MRNPCControllerBase npc)
	{
		// This is the same box test as CheckCollisonWithNpc but without the move-length
		// comparison, so any chaser-backed pickup touching the NPC counts.
		if (enabled && pickup.Enabled)
		{
			bool collide = MRHelper.IntersectsOBB(pickup.PickupBounds, pickup.CenterTransform,npc.Runner.CenterTransform, npc.Runner.bodyBounds, false,runner.CenterPos.y - pickup.CenterPos.y);
			if (collide)
			{
				if (pickChaser != null)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public bool CheckCollisionWithOther()
	{
		// Coins and coin chasers are never tested against other pickups, on either side of the
		// pair.
		if (!needCheckColliderWithOthers) return false;
		
		if(pickup.pickupType == StageObjectType.PICKUP_Coin_01 
			|| pickup.pickupType == StageObjectType.PICKUP_Coin_Chaser)
		{
			return false;
		}
			
			
		bool collide = false;
		if (enabled && pickup.Enabled)
		{
			// The loop scans every pair in the scene, so calling this for each pair costs
			// quadratic time; it uses axis-aligned Bounds.Intersects rather than the oriented test
			// and keeps looping after a hit.
			foreach(MRRunnerPickupPair pp in MRScene.Instance.RunnerPickupPairs)
			{
				// A hit counts only while this pair's chaser is stationary and the other pair also
				// has a chaser on its own pickup.
				if(pp != this && 
					pp.enabled && 
					pp.pickup.Enabled && 
					this.pickChaser.isMoving == false && 
					pp.needCheckColliderWithOthers
						&& pp.pickup.pickupType != StageObjectType.PICKUP_Coin_01 
						&& pp.pickup.pickupType != StageObjectType.PICKUP_Coin_Chaser)
				{
					if (pp.pickup.PickupBounds.Intersects(this.pickup.PickupBounds))
					{					
						collide = true;
					}
				}
			}
		}
		return collide;
	}
}
