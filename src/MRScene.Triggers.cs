using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public partial class MRScene : MonoBehaviour
{
	/// <summary>
	/// Moves every pair queued in _extraPickupPairs, in order, into _runnerPickupPairs and then
	/// empties the queue, so a second call adds nothing twice; with an empty queue it does nothing.
	/// The queue is filled by the Pickup and PickupChaser cases of AddSourceTrigger.
	/// </summary>
	void AddExtraPickup(){
		if (_extraPickupPairs.Count > 0) {
			for (int i = 0; i < _extraPickupPairs.Count; i++) {
				_runnerPickupPairs.Add (_extraPickupPairs [i]);
			}
			_extraPickupPairs.Clear ();
		}
	}
	
	/// <summary>
	/// Reads the selected level's gameplay info and builds all trigger objects from its groups.
	/// Each call creates a new TriggersZone object and appends to _triggerDataZone and
	/// _npcControllers without clearing them.
	/// </summary>
	public void AddSourceTrigger ()
	{
		GamePlayInfo gPlayInfo = GamePlayInfoMgr.GetInstance ().getInfoByName (Global.selectedLevel.Gameplay, false);
		// Only gameplay mode 1 uses these triggers; any other mode returns before any object is
		// created, leaving _randomTriggerGroup and the other lists untouched.
		if(gPlayInfo.gamePlayMode!=1)
		{
			return;
		}
		// Root for all trigger groups; it has no parent, so its local offset of (0, -400, 1000) is
		// also its world position.
		_triggersZone = new GameObject ("TriggersZone");
		_triggersZone.transform.localPosition = new Vector3(0, -400, 1000);
		_triggersZone.transform.localRotation = Quaternion.identity;
		_triggersZone.transform.localScale = Vector3.one;
		NpcInfoMgr monsterMgr = NpcInfoMgr.GetInstance ();
		// Cleared first so that groups from a previous call are not built again.
		_randomTriggerGroup.Clear();
		for (int i = 0; i < gPlayInfo.groups.Count; i++) {
			_randomTriggerGroup.Add (gPlayInfo.groups[i]);
		}
		
		foreach (TriggerGroupInfo group in _randomTriggerGroup) {
			
			// Each group is built _triggerDataGroupCount times; a count of 0 yields nothing for
			// the group, and a count of 3 yields three separate trigger objects built from the
			// same TriggerInfo entries.
			for (int j = 0; j < _triggerDataGroupCount; j++) {
				
				MRTriggerData triggerData = new MRTriggerData ();
				GameObject triggerGroupObj = new GameObject (group.groupName);
				triggerGroupObj.tag = "ChaserTrigger";
				triggerGroupObj.transform.parent = _triggersZone.transform;
				triggerGroupObj.transform.localPosition = Vector3.zero;
				MRTrigger trigger = triggerGroupObj.AddComponent<MRTrigger> ();
				trigger.cameraEffect = group.cameraEffect;
				trigger.cameraMode = group.cameraMode;
				trigger.intervalTime = group.intervalTime;

				trigger.triggerType = group.triggerType;
				trigger.triggerLength = group.randomLength;
				// Every group, whatever lanes its children use, is placed along the spline of the
				// track line at index 2.
				trigger.InitPositon (_trackLines [2].GetComponent<MRTrackLine> ().TrackSpline);
				triggerData.TriggerGroupObj = triggerGroupObj;
				triggerData.GroupTrigger = trigger;
				triggerData.TriggerInfos = group.triggers;
				triggerData.TriggerChildInfo = new Dictionary<TriggerInfo, GameObject> ();
				triggerData.TriggerIndex = group.groupIndex;
				triggerData.TriggerAvailable = true;
				
				foreach (TriggerInfo info in group.triggers) {
					
					GameObject infoObj = new GameObject (info.name);
					infoObj.transform.parent = triggerGroupObj.transform;
					// Dictionary.Add throws if an equal TriggerInfo is already a key, so a trigger
					// list holding the same entry twice stops the whole build at that point.
					triggerData.TriggerChildInfo.Add (info, infoObj);
					
					// Every child takes its role from the group's triggerType, not from its own
					// info; a type with no case keeps just the empty named child.
					switch (group.triggerType) {
					case TriggerType.Fight:
					{
						// This sets the world position, so the child sits at z = triggerLength +
						// info.length (e.g. 50 + 12 = 62) whatever the parent's offset. Some NPC
						// cases below overwrite it with a local position.
						infoObj.transform.position = new Vector3 (0, 0, trigger.triggerLength + info.length);
						MRRunner runner = infoObj.AddComponent<MRRunner> ();
						runner.runnerType = MRRunnerType.Chaser;
						// Default chaser bounds, 1.5 units wide; the NPC_WhirlWind_02 case widens
						// them to 4.5, and the Cross, FlyFish and WoodBarrel cases shrink the body
						// bounds to zero size.
						runner.bodyBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (1.5f, 2, 6));
						runner.hitBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (1.5f, 1.5f, 1.5f));
						runner.pickupBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (1.5f, 2, 2));
						runner.triggerBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (1.5f, 2, 2));
						// Every case below, including default, assigns this, so it is not null
						// after the switch; the shared set-up after the switch depends on that.
						MRNPCControllerBase npcController1 = null;
						switch (info.objectType) {
						case StageObjectType.NPC_Boar_Blue:
						{
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController> ();
							npcController.IsDefend = true;
							npcController.speed = 30;
                            npcController.delayTime = 0;
							npcController.CanDirectAttack = false;
								// The monster table, looked up by object type and the gameplay's
								// npcLevel, overrides the hard-coded speed only when its value is
								// non-zero. A zero MaxSpeed leaves speed at 30 and MaxSpeed at the
								// component's starting value. The same two checks repeat in every
								// case below.
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}
						case StageObjectType.NPC_Boar_Lightning:
						{
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_ElectricBoar> ();
							npcController.speed = 14f;
							npcController.delayTime = 0;
							npcController.CanDirectAttack = false;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}
						case StageObjectType.NPC_Boar_Gold:
						{
							// Unlike the two boar cases above, CanDirectAttack is not set here, so
							// the component's own value applies.
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_GoldBoar> ();
							npcController.speed = 14f;
							npcController.delayTime = 0;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}

						case StageObjectType.Npc_Coin_Drop:
						{

							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_GoldClick> ();
							npcController.speed = 14f;
							npcController.delayTime = 0;
							npcController.DispearTime = 10;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}

						case StageObjectType.NPC_WhirlWind_01:
						{
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_LittleWhirlWind> ();
							npcController.speed = 20f;
							npcController.delayTime = 0;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}

						case StageObjectType.NPC_WhirlWind_02:
						{
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_BigWhirlWind> ();
							npcController.speed = 20f;
							npcController.delayTime = 0;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							// This NPC is wider, so all four bounds are rebuilt 4.5 units across
							// in place of the default 1.5.
							runner.bodyBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (4.5f, 2, 6));
							runner.hitBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (4.5f, 1.5f, 1.5f));
							runner.pickupBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (4.5f, 2, 2));
							runner.triggerBounds = new Bounds (new Vector3 (0, 1, 0), new Vector3 (4.5f, 2, 2));
							npcController1 = npcController;
							break;
						}

						case StageObjectType.NPC_Cross:
						{

							    // Only the body bounds become zero-size; the hit, pickup and
							    // trigger bounds keep their defaults.
							    runner.bodyBounds = new Bounds (Vector3.zero, Vector3.zero);
							MRNPCControllerBase npcController;
							npcController = infoObj.AddComponent<MRNPCControllerCross> ();
							// The lane picks the side: trackId 3 or 4 starts at x = -15, and any
							// other value (0 to 2, or -1) starts at x = +15. Writing localPosition
							// replaces the z set above, so the distance along the trigger is
							// carried instead by StartPoint's z = info.length.
							if (info.trackId > 2) {
								infoObj.transform.localPosition = new Vector3 (-15, 0, 0);
							} else {
								infoObj.transform.localPosition = new Vector3 (15, 0, 0);
							}
							// A rotation of 0 keeps the object's current angles instead of writing
							// zero.
							if (info.rotation != 0) {
								infoObj.transform.localEulerAngles = new Vector3 (0, info.rotation, 0);
							} 
							((MRNPCControllerCross)npcController).StartDistance = -15;
							((MRNPCControllerCross)npcController).StartPoint = new Vector3 (infoObj.transform.localPosition.x, 0, info.length);
							((MRNPCControllerCross)npcController).StartRotation = infoObj.transform.localEulerAngles;
							((MRNPCControllerCross)npcController).actionMode = info.actionMode;
							((MRNPCControllerCross)npcController).npcType = info.npcType;
							((MRNPCControllerCross)npcController).speed = 15f;
							((MRNPCControllerCross)npcController).closeSpeed = 15f;
							((MRNPCControllerCross)npcController).delayTime = 0;
							((MRNPCControllerCross)npcController).DispearTime = 1f;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}
						case StageObjectType.Npc_Fly_Fish:
						{
							// Two helper objects handed to the controller: moveInLine is a sibling
							// of the NPC under the group object, and moveInDirection is its child.
							// Both start at the group's origin.
							GameObject moveInLine = new GameObject ("moveInLine");
							moveInLine.transform.parent = infoObj.transform.parent;
							moveInLine.transform.localPosition = Vector3.zero;
							GameObject moveInDirection = new GameObject ("moveInDirection");
							moveInDirection.transform.parent = moveInLine.transform;
							moveInDirection.transform.localPosition = Vector3.zero;
							runner.bodyBounds = new Bounds (new Vector3 (0, 0, 0), new Vector3 (0, 0, 0));
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_FlyFish> ();
							((MRNPCController_FlyFish)npcController).MoveInLine = moveInLine;
							((MRNPCController_FlyFish)npcController).MoveInDirection = moveInDirection;
							// Same side rule as NPC_Cross; here StartDistance is taken from that
							// x, so it is -15 or +15.
							if (info.trackId > 2) {
								infoObj.transform.localPosition = new Vector3 (-15, 0, 0);
							} else {
								infoObj.transform.localPosition = new Vector3 (15, 0, 0);
							}
							if (info.rotation != 0) {
								infoObj.transform.localEulerAngles = new Vector3 (0, info.rotation, 0);
							} 
							((MRNPCController_FlyFish)npcController).StartDistance = infoObj.transform.localPosition.x;
							((MRNPCController_FlyFish)npcController).StartPoint = new Vector3 (infoObj.transform.localPosition.x, 0, info.length);
							((MRNPCController_FlyFish)npcController).StartRotation = infoObj.transform.localEulerAngles;
							((MRNPCController_FlyFish)npcController).actionMode = info.actionMode;
							((MRNPCController_FlyFish)npcController).speed = 15f;
							((MRNPCController_FlyFish)npcController).closeSpeed = 15f;
							((MRNPCController_FlyFish)npcController).delayTime = 0;
							((MRNPCController_FlyFish)npcController).DispearTime = 1f;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}
						case StageObjectType.Npc_Wood_Barrel:
						{
							// Same helper pair as the Npc_Fly_Fish case, created beside the NPC
							// under the group object.
							GameObject moveInLine = new GameObject ("moveInLine");
							moveInLine.transform.parent = infoObj.transform.parent;
							moveInLine.transform.localPosition = Vector3.zero;
							GameObject moveInDirection = new GameObject ("moveInDirection");
							moveInDirection.transform.parent = moveInLine.transform;
							moveInDirection.transform.localPosition = Vector3.zero;
							runner.bodyBounds = new Bounds (new Vector3 (0, 0, 0), new Vector3 (0, 0, 0));
							
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_WoodBarrel> ();
							((MRNPCController_WoodBarrel)npcController).MoveInLine = moveInLine;
							((MRNPCController_WoodBarrel)npcController).MoveInDirection = moveInDirection;
							// Starts 10 units up on the side chosen by trackId; StartPoint keeps
							// that height, while StartDistance is fixed at -8.
							if (info.trackId > 2) {
								infoObj.transform.localPosition = new Vector3 (-15, 10, 0);
							} else {
								infoObj.transform.localPosition = new Vector3 (15, 10, 0);
							}
							if (info.rotation != 0) {
								infoObj.transform.localEulerAngles = new Vector3 (0, info.rotation, 0);
							} 
							((MRNPCController_WoodBarrel)npcController).StartDistance = -8;
							((MRNPCController_WoodBarrel)npcController).StartPoint = new Vector3 (infoObj.transform.localPosition.x, infoObj.transform.localPosition.y, info.length);
							((MRNPCController_WoodBarrel)npcController).StartRotation = infoObj.transform.localEulerAngles;
							((MRNPCController_WoodBarrel)npcController).actionMode = info.actionMode;
							((MRNPCController_WoodBarrel)npcController).speed = 15f;
							((MRNPCController_WoodBarrel)npcController).closeSpeed = 15f;
							((MRNPCController_WoodBarrel)npcController).delayTime = 0;
							((MRNPCController_WoodBarrel)npcController).DispearTime = 1f;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;

						}

						case StageObjectType.Npc_Sand_Monster:
						{// 半藏兽
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController> ();
							npcController.IsDefend = true;
							npcController.speed = 30;
							npcController.delayTime = 0;
							npcController.CanDirectAttack = false;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}
						case StageObjectType.Npc_Ball_Spike:
						{// 滑轮刺球
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_BallSpike> ();
							npcController.speed = 13f;
							npcController.hurtedSpeed = 13f;
							npcController.moveSpeed = 2f;
							npcController.DispearTime = 0.4f;
							npcController.delayTime = 0;							
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									// Here a non-zero table MaxSpeed also replaces moveSpeed, so
									// moveSpeed, MaxSpeed and speed all end equal.
									npcController.moveSpeed = npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {

									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}

							npcController1 = npcController;
							break;
						}
						// Both Gino object types share this one controller set-up.
						case StageObjectType.NPC_Gino_Shoes:
						case StageObjectType.NPC_Gino_Armor:
						{// 锤子兽
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_Gino> ();
							npcController.speed = 12f;
							npcController.hurtedSpeed = 8.3f;
							npcController.moveSpeed = 2f;
							npcController.DispearTime = 2f;
							npcController.delayTime = 0;							
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController1 = npcController;
							break;
						}
						
						case StageObjectType.Npc_Rugg:
						{// 石头兽
							
							
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController_Rugg> ();
							((MRNPCController_Rugg)npcController).delayTime = 0;
							((MRNPCController_Rugg)npcController).DispearTime = 1f;
							((MRNPCController_Rugg)npcController as MRNPCController_Rugg).rockFlyHighTime = 0.1f;
							((MRNPCController_Rugg)npcController as MRNPCController_Rugg).rockFlyFrontTime = 0.1f;

							// This NPC attacks through a hammer skill: the MRSkillHammer points
							// back at the controller, and a SkillManager holding one Hammer skill
							// entry is added beside it.
							MRSkillHammer hammer = infoObj.AddComponent<MRSkillHammer> ();
							
							hammer.npcController = npcController;
							hammer.CDTime = 1;
							hammer.type = HammerType.Rock;
							hammer.useSkillCondition = true;
							hammer.count = info.skillCount;
							hammer.skillMode = info.actionMode;
							if (hammer.skillMode == 2) {
								((MRNPCController_Rugg)npcController as MRNPCController_Rugg).rockFlyHighTime = 0.1f;
								((MRNPCController_Rugg)npcController as MRNPCController_Rugg).rockFlyFrontTime = 0.1f;
							}
							// A skill count of 0 falls back to Random.Range(1, 2); the integer
							// overload excludes the upper bound, so this gives 1.
							if (info.skillCount == 0) {
								hammer.count = UnityEngine.Random.Range (1, 2);
							}
							SkillManager skillMG = infoObj.AddComponent<SkillManager> ();
							
							skillMG.userType = MRSkillUserType.Npc;
							MRBossSkillData[] skillDatas = new MRBossSkillData[1];
							skillDatas [0] = new MRBossSkillData ();
							skillDatas [0].skillType = MRSkillType.Hammer;
							skillMG.skillDatas = skillDatas;
							// The manager's total copies the hammer's count after the fallback
							// above, so a skillCount of 0 gives 1 here.
							skillMG.TotalSkillCount = hammer.count;
														
							((MRNPCController_Rugg)npcController).SkillCloseDistance = info.closeDistance;
							((MRNPCController_Rugg)npcController).SkillMode = info.actionMode;
							((MRNPCController_Rugg)npcController).AllMode = new int[info.skillCount];


							// These speeds are set after the skill set-up and are then subject to
							// the table overrides below.
							npcController.speed = 14f;
							npcController.moveSpeed = 6f;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}

							npcController1 = npcController;
							break;
						}
						default:
						{
							// Any other NPC type gets the base MRNPCController with speed 14 and
							// moveSpeed 6 before the table overrides.
							MRNPCControllerBase npcController = infoObj.AddComponent<MRNPCController> ();
							npcController.speed = 14f;
							npcController.moveSpeed = 6f;
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed != 0) {
									npcController.MaxSpeed = npcController.speed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).MaxSpeed;
								}
								if (monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed != 0) {
									npcController.closeSpeed = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).CloseSpeed;
								}
							npcController.delayTime = 0;
							
							npcController1 = npcController;
							break;
						}
						}
						
						// A trackId of -1 picks a random lane. With 5 tracks, Range(0, 5) gives 0
						// to 4; with 3 tracks, Range(1, 4) gives 1 to 3. Any other track count
						// leaves the controller's trackId unchanged.
						if (info.trackId == -1) {
							
								if (gPlayInfo.trackNumber == 5) {
									npcController1.trackId = UnityEngine.Random.Range (0, 5);
								} else if (gPlayInfo.trackNumber == 3) {
									npcController1.trackId = UnityEngine.Random.Range (1, 4);
								}
						} else {
							npcController1.trackId = info.trackId;
						}
						npcController1.type = info.objectType;
						// Set after the switch, so it replaces the 13 and 8.3 from the Ball_Spike
						// and Gino cases; every Fight NPC ends with hurtedSpeed 8.
						npcController1.hurtedSpeed = 8;
						
						npcController1.AttackDefendTime = 0;
						infoObj.tag = "NpcController";
							// Health and the reward and reduce times come from the monster table
							// for this type and level.
							npcController1.HPMax = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).HP;
							npcController1.HP = npcController1.HPMax;
							npcController1._npcLevel = gPlayInfo.npcLevel;
							npcController1.rewardTime = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).RewardTime;
							npcController1.reduceTime = monsterMgr.GetInfoByType (info.objectType, gPlayInfo.npcLevel).ReduceTime;
						// A non-zero hp in the trigger info overrides the table and resets current
						// HP to the new maximum: a table value of 100 and an info value of 250
						// give HP = HPMax = 250.
						if (info.hp != 0) {
							npcController1.HP = npcController1.HPMax = info.hp;
						}
						// The runner is started before its collision pairs are made and before the
						// NPC controller starts.
						runner.MRStart (this);
						// Pairs this chaser with every primary runner except itself, so collisions
						// between them are checked; runners of other types get no pair.
						foreach (MRRunnerController controller in _controllers) {
							if ((controller.Runner.runnerType == MRRunnerType.Primary) && (controller.Runner != runner)) {
								_pairsNeedCollisionCheck.Add (new MRRunnerPair (controller.Runner, runner));
							}
						}
						npcController1.MRStart ();
						// Registered here; _counter.GetControllers at the end of the method runs
						// only after every controller has been added.
						_npcControllers.Add (npcController1);
						
						break;
					}
					// The pickup is paired with the main runner controller and queued in
					// _extraPickupPairs; the pair reaches _runnerPickupPairs only through
					// AddExtraPickup.
					case TriggerType.PickupChaser:
					{
						infoObj.transform.position = new Vector3 (0, 0, trigger.triggerLength + info.length);
						MRPickupChaser pickupChaser = infoObj.AddComponent<MRPickupChaser> ();
						pickupChaser.trackId = info.trackId;
						pickupChaser.needCleanUp = false;						
						MRPickup pickup = infoObj.AddComponent<MRPickup> ();
						pickup.pickupType = info.objectType;
						infoObj.tag = "MRPickupPreload";
						pickupChaser.MRStart ();
						pickupChaser.Pair = new MRRunnerPickupPair (_mainRunnerController, pickup, pickup.trigger);
						_extraPickupPairs.Add (pickupChaser.Pair);
						break;
					}
					case TriggerType.PickupSpawner:
					{
						// The spawner only receives its settings from the info here, placed by the
						// same z rule as the other cases.
						infoObj.transform.position = new Vector3 (0, 0, trigger.triggerLength + info.length);
						MRPickupSpawner spawner = infoObj.AddComponent<MRPickupSpawner> ();
						spawner.pickupType = info.objectType;
						spawner.trackId = info.trackId;
						spawner.numSpawns = info.numSpawns;
						spawner.timeBetweenSpawns = info.timeBetweenSpawns;
						spawner.pickupSpeed = info.pickupSpeed;
						spawner.delayTime = info.delayTime;
						spawner.offset = info.offset;
						break;
					}
					case TriggerType.Pickup:
					{
						
						// The lane maps to x by x = trackId * 2 - 4, so lanes 0 to 4 give -4, -2,
						// 0, 2, 4, and a trackId of -1 gives -6.
						infoObj.transform.position = new Vector3 ((info.trackId) * 2 - 4, 0, trigger.triggerLength + info.length);	
						infoObj.tag = "Pickup";
						MRPickup Pickup = infoObj.AddComponent<MRPickup> ();
						
						Pickup._trackid=info.trackId;
						Pickup.pickupType= info.objectType;
						Pickup._isChaser = group.isChaserTrigger;
						Pickup.enableOnStartup = true;
						Pickup.trigger = trigger;
						// A pickup beyond the trigger's current length stretches it: a
						// triggerLength of 20 and an info.length of 30 make it 30. Every later
						// child of this group then uses 30 in its z = triggerLength + info.length.
						if (trigger.triggerLength < info.length) {
							trigger.triggerLength = info.length;
						}
						Pickup.MRStart ();
						// Paired with the main runner controller and queued for AddExtraPickup,
						// like the PickupChaser case.
						MRRunnerPickupPair pickupPair = new MRRunnerPickupPair (_mainRunnerController, Pickup, Pickup.trigger);
						_extraPickupPairs.Add (pickupPair);
						break;
					}
					case TriggerType.SlowZone:
					{
						// Uses the same lane-to-x rule as Pickup; the zone receives both its own
						// length and the group's length.
						infoObj.transform.position = new Vector3((info.trackId)*2-4, 0, trigger.triggerLength + info.length);
						infoObj.tag = "SlowZone";
						MRSlowZoneController zoneController = infoObj.AddComponent<MRSlowZoneController> ();
						zoneController.type=info.objectType;
						zoneController.TrackId= info.trackId;
						zoneController.Length= info.length;
						zoneController.TriggerLength= group.length;
						zoneController.MRStart ();
						break;
					}
					case TriggerType.SpeedPad:
					{ 
						// Placed and filled exactly like the slow zone, but with a speed pad
						// controller.
						infoObj.transform.position = new Vector3((info.trackId)*2-4, 0, trigger.triggerLength + info.length);
						infoObj.tag = "SpeedPad";
						MRSpeedPadController zoneController = infoObj.AddComponent<MRSpeedPadController> ();
						zoneController.type = info.objectType;
						zoneController.TrackId = info.trackId;
						zoneController.Length = info.length;
						zoneController.TriggerLength= group.length;
						zoneController.MRStart ();
						break;
					}
					case TriggerType.Hurdle:
					{// 防护路障
						// Uses the same lane-to-x placement and length fields as the slow zone and
						// speed pad cases.
						infoObj.transform.position = new Vector3 ((info.trackId) * 2 - 4, 0, trigger.triggerLength + info.length);
						infoObj.tag = "Hurdle";
						MRHurdleController hurdleController = infoObj.AddComponent<MRHurdleController> ();
						hurdleController.TrackId = info.trackId;
						hurdleController.Length = info.length;
						hurdleController.TriggerLength= group.length;
						hurdleController.type = info.objectType;
						hurdleController.MRStart ();
						break;
					}
					case TriggerType.Obstacle:
					{// 风车路障
						// Uses the same placement and fields as the hurdle case, but with an
						// obstacle controller.
						infoObj.transform.position = new Vector3 ((info.trackId) * 2 - 4, 0, trigger.triggerLength + info.length);
						infoObj.tag = "Obstacle";
						MRObstacleController cr = infoObj.AddComponent<MRObstacleController> ();
						cr.TrackId = info.trackId;
						cr.Length = info.length;
						cr.TriggerLength= group.length;
						cr.type = info.objectType;
						cr.MRStart ();
						break;
					}
					case TriggerType.ChangeLine:
					{
						// Lane-change triggers sit at x = 0 whatever their lane.
						infoObj.transform.position = new Vector3 (0, 0, trigger.triggerLength + info.length);
						infoObj.tag = "ChangeLaneTrigger";
						MRChangeLaneTrigger changeLane = infoObj.AddComponent<MRChangeLaneTrigger> ();
						changeLane.actionMode = info.actionMode;
						changeLane.length = info.length;
						changeLane.triggerLength= group.length;
						// actionMode 0 sets toLeft false, 1 sets it true, and 2 targets
						// info.trackId; any other value leaves toLeft and trackId at the
						// component's defaults.
						if (info.actionMode == 0) {
							changeLane.toLeft = false;
						} else if (info.actionMode == 1) {
							changeLane.toLeft = true;
						} else if (info.actionMode == 2) {
							changeLane.trackId = info.trackId;
						}
						
						break;
					}
					default:
						break;
					}
					
				}
				
				
				// Recorded once per copy, after all its children exist, with TriggerAvailable
				// already true.
				_triggerDataZone.Add (triggerData);
			}
			
		}
		// Called once, after every group and copy has been built, so it runs with all NPC
		// controllers from this method already in _npcControllers.
		_counter.GetControllers();
	}
}
