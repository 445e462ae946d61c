/*
 * Fires lane-targeted fire shots from a pool of ten scene objects, one shot per call to doLogic.
 * The first doLogic arms the skill and its duration, later calls only queue another shot, and each
 * MRUpdate consumes the request in onSummonOneLogic. That method picks a lane on alternating left
 * and right sides and launches the next pooled fire ball toward it. The skill ends when the
 * duration runs out or the player enters the huge left-hit state, and one second later the shots'
 * particles are stopped and cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MRSkillFireShot : MRSkillBase
{
	private const float DeltaTime = 0.35f;

	//发射的火炎
	private List<GameObject> _shotFireGroup;
	private List<MRFireBallController> _fireControllerGroup;

	private int _summonOneIndex = 0;
	private float _deltaTime = 0;
	private MRRunnerController _mainRunnerController = null;
	private bool _useSkill = false;
	private bool _executeSkill = false;
	private bool _isLeft = false;
	private List<int> _randomTrackArr = new List<int>();
	/// <summary>
	/// Lane 2 is in both side sets, so the middle lane can be picked from either side.
	/// </summary>
	private int[] _leftRandomTrack = { 0, 1, 2 };
	private int[] _rightRandomTrack = { 2, 3, 4 };
	public int SkillMode = 1;//1单条轨道  2多条轨道
	/// <summary>
	/// Lane of the last shot overall, with the two below holding the last lane per side;
	/// onSummonOneLogic skips these so consecutive shots differ, and -1 means none.
	/// </summary>
	private int _preTrackID = -1;//储存上一条轨道的ID
	private int _preLeftTrackID = -1;//储存上一条轨道的ID
	private int _preRightTrackID = -1;//储存上一条轨道的ID
	/// <summary>
	/// Counts down only while the skill is inactive; starting at 1 it also clears particles one
	/// second after start.
	/// </summary>
	private float _resetTime = 1f;
	private float _startLength = 10f;

	/// <summary>
	/// Null until MRStart builds the pool.
	/// </summary>
	public List<GameObject> ShotFireGroup
	{
		get
		{
			return _shotFireGroup;
		}
	}

	public List<MRFireBallController> FireControllerGroup
	{
		get
		{
			return _fireControllerGroup;
		}
	}
	
	public override void MRStart() {
		_shotFireGroup = new List<GameObject>();
		_fireControllerGroup = new List<MRFireBallController>();
		// Expects children named ShotFire0 to ShotFire9 under this object's parent, each with an
		// MRRunner and an MRFireBallController.
		for(int i = 0; i < 10; i++) {
			GameObject shotIns = MRHelper.FindInChildren(gameObject.transform.parent.gameObject, "ShotFire" + i.ToString(), false);
			shotIns.GetComponent<MRRunner>().MRStart(MRScene.Instance);
			_shotFireGroup.Add(shotIns);
			_fireControllerGroup.Add(shotIns.GetComponent<MRFireBallController>());
		}

		skillType = MRSkillType.FireShot;
		if (_mainRunnerController == null)
		{
			_mainRunnerController = MRScene.Instance.GetMainRunnerController();
		}
		base.MRStart();
	}
		
	public override void MRUpdate() {
		// The hurt-state check runs only while the duration is still counting.
		if(curduration > 0f) {
			curduration -= Time.deltaTime;
			if(curduration <= 0f || _mainRunnerController.State == MRRunnerState.RS_HurtFromLeft_Huge) {
				skillFnish();
			}
		}

		resetParticle();
		onSummonOneLogic();
		base.MRUpdate();
	}

	/// <summary>
	/// Controllers are reset only when the skill was not interrupted; the flag is then cleared for
	/// the next use.
	/// </summary>
	public override void Reset() {
		_useSkill = false;
		_isLeft = true;
		_deltaTime = 0f;
		_summonOneIndex = 0;
		_preTrackID = -1;
		_preLeftTrackID = -1;
		_preRightTrackID = -1;
		if (!interrupt) {
			foreach(var controller in _fireControllerGroup) {
				controller.Reset();
			}
		}

		interrupt = false;
		base.Reset();
	}

	private void resetParticle() {
		// Clears particles once, when the countdown reaches zero.
		if(_resetTime > 0f && !_useSkill) {
			_resetTime -= Time.deltaTime;
			if(_resetTime <= 0f) {
				_resetTime = 0f;
				for(int i = 0; i < _shotFireGroup.Count; i++) {
					var particleArr = _shotFireGroup[i].GetComponentsInChildren<ParticleSystem>();
					foreach (var par in particleArr) {
						par.Stop();
						par.Clear();
					}
				}
			}
		}
	}

	public override void excute() {
		_isLeft = true;
		_useSkill = false;
		base.excute();
	}

	/// <summary>
	/// Arms the skill: sets the duration, starts on the left side and sets _executeSkill so the
	/// first shot fires on the next update.
	/// </summary>
	private void summonOne() {
		_deltaTime = 0;
		_useSkill = true;
		_executeSkill = true;
		_isLeft = true;
		_summonOneIndex = 0;
		curduration = Duration;
		_resetTime = 1f;
	}

	/// <summary>
	/// Several calls before the next update still yield only one shot.
	/// </summary>
	private void onSummonOne() {
		_executeSkill = true;
	}

	private void onSummonOneLogic() {
		// A shot needs both the armed skill and a queued request, and the request is consumed at
		// once.
		if(!_useSkill || !_executeSkill) {
			return;
		}
		_executeSkill = false;
		_randomTrackArr.Clear();
		if(_mainRunnerController == null) {
			_mainRunnerController = MRScene.Instance.GetMainRunnerController();
		}
		
		int currTrackID = _mainRunnerController.Runner.TrackLine.trackId;
		
		// Candidates come from the current side, skipping missing or locked track lines, the last
		// lane on this side and the last lane overall; for example, if left picks 1 and right
		// picks 2, the next left has only lane 0.
		for (int i = 0; i < 3; i++)
		{
			if (_isLeft)
			{
				MRTrackLine leftTrack = MRScene.Instance.GetTrackLine(_leftRandomTrack[i]);
				if(leftTrack != null && !leftTrack.isLock)
				{
					if (_leftRandomTrack[i] != _preLeftTrackID 
						&& _leftRandomTrack[i] != _preTrackID)
					{
						_randomTrackArr.Add(_leftRandomTrack[i]);
					}
				}
			}
			else
			{
				MRTrackLine rightTrack = MRScene.Instance.GetTrackLine(_rightRandomTrack[i]);
				if(rightTrack != null && !rightTrack.isLock)
				{
					if (_rightRandomTrack[i] != _preRightTrackID 
						&& _rightRandomTrack[i] != _preTrackID)
					{
						_randomTrackArr.Add(_rightRandomTrack[i]);
					}
				}
			}
		}
		
		int randomTrackID = currTrackID;
		// The upper bound is exclusive: with 3 candidates the value is 1 to 8 and buckets of 3 map
		// to indexes 0, 1 and 2; with 1 candidate it is always 1, so index 0. An empty candidate
		// list keeps the player's current lane.
		int randomIndex = UnityEngine.Random.Range(1, 3 * _randomTrackArr.Count);
		//随机生成当前轨道
		if (_randomTrackArr.Count == 0)
		{
			// With no free lane the shot goes down the player's own lane and _preTrackID keeps its
			// old value.
			randomTrackID = currTrackID;
		}
		else if (randomIndex <= 3)
		{
			// With two candidates the value is 1 to 5, so 1 to 3 pick the first and 4 or 5 the
			// second.
			_preTrackID = randomTrackID = _randomTrackArr[0];
		}
		else if (randomIndex > 3 && randomIndex <= 6)
		{
			_preTrackID = randomTrackID = _randomTrackArr[1];
		}
		else if (randomIndex > 6 && randomIndex <= 9)
		{
			_preTrackID = randomTrackID = _randomTrackArr[2];
		}

		// The side's last lane is recorded even when it fell back to the player's lane.
		if (_isLeft)
		{
			_preLeftTrackID = randomTrackID;
		}
		else
		{
			_preRightTrackID = randomTrackID;
		}

		_isLeft = !_isLeft;

		_randomTrackArr.Clear();
		
		// Controllers are reused in turn: the eleventh shot takes slot 0 again and resets it
		// first.
		int index = _summonOneIndex % _fireControllerGroup.Count;
		_fireControllerGroup[index].Reset();
		// The shot starts 30 units behind the player's distance along its lane.
		_fireControllerGroup[index].ForwardLength = _mainRunnerController.Runner.Distance - 30;
		_fireControllerGroup[index].trackId = randomTrackID;
		MRHelper.MRShowController(_shotFireGroup[index]);
		
		var particleArr = _shotFireGroup[index].GetComponentsInChildren<ParticleSystem>();
		foreach (var par in particleArr) {
			// Stop then Play restarts the particles from the beginning on the reused object.
			par.Stop();
			par.Play();
		}
		_fireControllerGroup[index].StartNow(_skillRate, 0f, 0f);
		_summonOneIndex++;
	}

	private void summonOneLogic() {
		if(!_useSkill) {
			return;
		}
		if(_deltaTime >= 0f) {
			_deltaTime -= UnityEngine.Time.deltaTime;
			if(_deltaTime < 0f) {
				_deltaTime = DeltaTime;
				_randomTrackArr.Clear();
				if(_mainRunnerController == null) {
					_mainRunnerController = MRScene.Instance.GetMainRunnerController();
				}
				
				int currTrackID = _mainRunnerController.Runner.TrackLine.trackId;
				
				for (int i = 0; i < 3; i++)
				{
					if (_isLeft)
					{
						MRTrackLine leftTrack = MRScene.Instance.GetTrackLine(_leftRandomTrack[i]);
						if(leftTrack != null && !leftTrack.isLock)
						{
							if (_leftRandomTrack[i] != _preTrackID)
							{
								_randomTrackArr.Add(_leftRandomTrack[i]);
							}
						}
					}
					else
					{
						MRTrackLine rightTrack = MRScene.Instance.GetTrackLine(_rightRandomTrack[i]);
						if(rightTrack != null && !rightTrack.isLock)
						{
							if (_rightRandomTrack[i] != _preTrackID)
							{
								_randomTrackArr.Add(_rightRandomTrack[i]);
							}
						}
					}
				}

				_isLeft = !_isLeft;
				
				int randomTrackID = currTrackID;
				int randomIndex = UnityEngine.Random.Range(1, 3 * _randomTrackArr.Count);
				//随机生成当前轨道
				if (randomIndex <= 3)
				{
					_preTrackID = randomTrackID = _randomTrackArr[0];
				}
				else if (randomIndex > 3 && randomIndex <= 6)
				{
					_preTrackID = randomTrackID = _randomTrackArr[1];
				}
				else if (randomIndex > 6 && randomIndex <= 9)
				{
					_preTrackID = randomTrackID = _randomTrackArr[2];
				}

				_randomTrackArr.Clear();
				
				int index = _summonOneIndex % _fireControllerGroup.Count;
				_fireControllerGroup[index].Reset();
				_fireControllerGroup[index].ForwardLength = _mainRunnerController.Runner.Distance - 30;
				_fireControllerGroup[index].trackId = randomTrackID;
				MRHelper.MRShowController(_shotFireGroup[index]);
				_fireControllerGroup[index].StartNow(_skillRate, 0, 0);
				_summonOneIndex++;
			}
		}
	}

	/// <summary>
	/// Clearing the flag and duration stops MRUpdate's countdown and lets resetParticle's countdown
	/// begin.
	/// </summary>
	public override void skillFnish() {
		_useSkill = false;
		curduration = 0f;
		Interruped();
		base.skillFnish();
	}

	/// <summary>
	/// The first call arms the skill; later calls while it runs each queue one shot.
	/// </summary>
	public override void doLogic() {
		if(!_useSkill) {
			summonOne();
		} else {
			onSummonOne();
		}

		base.doLogic();
	}
}
