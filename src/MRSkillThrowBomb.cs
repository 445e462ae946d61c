/*
 * Gives the runner a limited-use bomb skill. MRStart builds one parked bomb object for each
 * remaining charge of the current shop ability, and excute spends a charge. doLogic places a bomb
 * at the runner and starts the duration, and MRUpdate finishes the skill when the duration runs
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRSkillThrowBomb : MRSkillBase
{
	private MRRunner _runner;
	private MRShopAbilityProfile CurAbility;
    private MRRunnerController _runnerController;
	private List<GameObject> _bombsGroup;
    private int goodsid = 138;
	public override void MRStart()
	{
        skillType = MRSkillType.ThrowBomb;
        // Sets up only when the selected ability, looked up by Global.selectedAbility + 1, is this
        // skill; otherwise the runner, controller and bomb list stay unset.
        if (this.skillType != AbilityInfoMgr.Instance.GetByInfoById(Global.selectedAbility + 1).AbilityType)
        {
            return;
        }
        CDTime = 5f;
		_runner = GetComponent<MRRunner> ();
        _runnerController = _runner.GetController();
        _bombsGroup = new List<GameObject>();
        CurAbility = Singleton<MRData>.Instance.UserProfile.GetCurAbilityProfile();
        if (CurAbility == null)
        {
            CurAbility = new MRShopAbilityProfile();
        }
        // Bombs are pooled up front, one per charge, and only when the current ability profile
        // belongs to this skill.
        if (CurAbility.Info != null && CurAbility.Info.AbilityType == skillType)
        {
            for (int i = 0; i < CurAbility.count; i++)
            {
                createBomb();
            }
        }
		base.MRStart ();
	}

	public override void MRUpdate ()
    {
		if (curduration > 0)
		{
			curduration -= Time.deltaTime;
			
			if (curduration <= 0)
			{
				//对效果进行处理
				//恢复效果
                skillFnish();
            }
		}
		base.MRUpdate ();
	}

    public override void Reset()
    {
        foreach (GameObject bombs in _bombsGroup)
        {
            bombs.GetComponent<MRBombController>().Reset();
            // Unused bombs are parked far below the track, at the same spot createBomb uses.
            bombs.transform.position = new Vector3(0, -100, -50);
        }
        base.Reset();
    }
	public override void excute ()
	{
        // A charge is spent only when the previous use has finished and at least one charge
        // remains.
        if (!isSkillFinished || CurAbility.count <= 0)
        {
            return;
        }
        CurAbility.count--;
		base.excute ();
	}
	
	public override void doLogic ()
	{
		curduration = Duration;
        SetBomb();
        base.doLogic ();
	}
    /// <summary>
    /// 新建bomb
    /// </summary>
    public void createBomb()
    {
        StageObjectInfo info = StageObjectInfoMgr.GetInstance().GetInfoById(goodsid);
        GameObject go = new GameObject("bombSkill");
        go.transform.parent = MRScene.Instance.transform.parent;
        go.transform.position = new Vector3(0, -100, -50);
        _bombsGroup.Add(go);
        MRBombController _bombController = go.AddComponent<MRBombController>();
        _bombController.CreateBomb();
        _bombController.type = info.Type;
                
    }
    /// <summary>
    /// 根据个数设置使用次数内的不同炸弹
    /// </summary>
    private void SetBomb()
    {
        // Takes the pooled bomb at index CurAbility.count - 1, moves it to the runner, and sets
        // its effect and track id from the runner's current track.
        _bombsGroup[CurAbility.count-1].transform.position = _runner.transform.position;
        MRBombController _bombController = _bombsGroup[CurAbility.count-1].GetComponent<MRBombController>();
        _bombController.SetEffect(_runner.TrackLine);
        _bombController.TrackId = _runnerController.Info._trackId;
    }



}
