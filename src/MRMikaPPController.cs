/*
 * Shows or hides the child named pp_lv1_modle according to the runner's animation state. Start
 * collects the names of a set of MRRunnerState values. SetHideAnimation activates the child while
 * the state is in that set and deactivates it otherwise. The state is the given name, or the
 * animator's current layer-0 state when no name is passed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用于隐藏Mika身上的烟雾条
/// </summary>
public class MRMikaPPController : MonoBehaviour {

	private GameObject _ppObject = null;
	private Animator _animator;
	//不希望显示的状态
	private List<string> _hideAnimationsGroup = new List<string>();

	public void Start () {
		_ppObject = MRHelper.FindInChildren(gameObject, "pp_lv1_modle", true);
		_animator = gameObject.GetComponentInChildren<Animator>();
        foreach (MRRunnerState state in System.Enum.GetValues(typeof(MRRunnerState)))
        {
            // Takes every enum value from RS_Idle to RS_SkillOutSyl in numeric order, plus the
            // listed dash, attack and display states. Names are stored as strings so they can be
            // compared with animator state names.
            if (state >= MRRunnerState.RS_Idle && state <= MRRunnerState.RS_SkillOutSyl || (
                state == MRRunnerState.RS_Dash1 ||
                state == MRRunnerState.RS_Dash2 || 
                state == MRRunnerState.RS_Dash3 ||
                state == MRRunnerState.RS_Pending_Show ||
                state == MRRunnerState.RS_BladeStorm ||
                state == MRRunnerState.RS_Attack_Behind ||
                state == MRRunnerState.RS_Attack_Front ||
                state == MRRunnerState.RS_StartDash1 ||
                state == MRRunnerState.RS_StartDash2 ||
                state == MRRunnerState.RS_StartDash3))
            {
                _hideAnimationsGroup.Add(state.ToString());
            }
			// Added once per loop pass. Lookups only test membership, so repeated entries do not
			// change the result.
			_hideAnimationsGroup.Add("RS_Idle_Start");
        }
		//初始隐藏
		if(Application.loadedLevelName == "TitleScreen_00" || Application.loadedLevelName == "MonsterSelection2"){
			_ppObject.SetActive(false);
		}
	}

    private bool checkNeedHide(string state = null)
    {
        if (state == null)
        {
            foreach (string stateName in _hideAnimationsGroup)
            {
                if (_animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
                {
                    return true;
                }
            }
        }
        else{
            foreach (string stateName in _hideAnimationsGroup)
            {
                if (state == stateName)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetHideAnimation(string state = null)
    {
        if (_ppObject != null)
        {
            // The child is toggled only when its active state disagrees with the check. For
            // example, an active child with a state outside the set is turned off.
            if (_ppObject.activeSelf && checkNeedHide(state) == false)
            {
                _ppObject.SetActive(false);
            }
            else if (_ppObject.activeSelf == false && checkNeedHide(state) == true)
            {
                _ppObject.SetActive(true);
            }
        }

    }
	
}
