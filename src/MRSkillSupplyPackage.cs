/*
 * Counts supply packages: each doLogic call adds one to the scene counter cached in MRStart, which
 * must run first.
 */
using UnityEngine;

public class MRSkillSupplyPackage :  MRSkillBase {
	
	private MRRunner _runner = null;
	private MRRunnerController _runnerController = null;
	private MRCounter _counter = null;
	
    public override void MRStart(){
		skillType = MRSkillType.SupplyPackage;
		_runner = GetComponent<MRRunner>();
		_runnerController = _runner.GetController();
		_counter = MRScene.Instance.Counter;
		base.MRStart();
    }
    public override void MRUpdate(){
    }
    public override void Reset() {
    }
	
    public override void excute(){  // have override version
    }
    public override void doLogic(){  // have override version
		// One package per call; two calls raise the count from 0 to 2.
		_counter.SupplyPackage += 1;
    }
}
