/*
 * On death, an electric boar gives the main runner a huge hurt when that runner is barging or
 * jumping. The blade storm state, positive hit defence or full strength each spare the runner. The
 * base death handling runs in every case.
 */
using UnityEngine;

public class MRNPCController_ElectricBoar : MRNPCController {
	protected	override void handleDead ()
	{
		// A high jump only counts within 5 units of this boar along the track. For example,
		// moveLengths 100 and 104 qualify, while 100 and 106 do not.
		if (_scene.GetMainRunnerController().State != MRRunnerState.RS_BladeStorm
					&& _scene.GetMainRunnerController().IsHitDefence <= 0
					&& !_scene.GetMainRunnerController().FullStrength
					&& (_scene.GetMainRunnerController().State == MRRunnerState.RS_BargeLeft_Big
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeLeft_Huge
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeLeft_Middle
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeLeft_Normal
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeRight_Big
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeRight_Huge
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeRight_Middle
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_BargeRight_Normal
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_Jump
					|| _scene.GetMainRunnerController().State == MRRunnerState.RS_Jump_Even
					|| (_scene.GetMainRunnerController().State == MRRunnerState.RS_Jump_High && Mathf.Abs(_scene.GetMainRunnerController().Runner.MoveUtility.moveLength - _runner.MoveUtility.moveLength) <= 5)
					)) {
						_scene.GetMainRunnerController().Hurt (MRRunnerState.RS_HurtFromLeft_Huge, Runner, false, false, 0);
				}
		base.handleDead ();
	}
}
