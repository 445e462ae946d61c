/*
 * Launches fireballs behind the main runner. MRStart finds five high and five low fireball objects
 * under this object's parent, named MultiFireHigh0-4 and MultiFireLow0-4, and starts their runners
 * once. Each doLogic calls summonFire, which picks a pattern: all high, all low, or both high and
 * low on chosen tracks. It places each ball 30 units behind the runner's distance on its own track
 * and starts it at _skillRate. MRUpdate counts Duration down to skillFnish, which clears the
 * pattern state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MRSkillMultipleFire : MRSkillBase
{
	private List<GameObject> _fireHighGroup;
	private int _ballNum = 5;
	private int[] _trackArr = new int[] {0, 1, 2, 3, 4};
	List<int> _randomTrackArr = new List<int>();
	
	private List<GameObject> _fireLowGroup;
	private List<MRFireBallController> _highControllerGroup;
	private List<MRFireBallController> _lowControllerGroup;

	/// <summary>
	/// A nonzero SkillMode forces pattern 1, 2 or 3; zero lets summonFire choose at random.
	/// </summary>
	public  int SkillMode = 0;
	private int _skillMode = 1;
	private int _randomNum = 0;
	private float _startLength = 10.0f;

	private MRRunnerController _mainRunnerController;
	private bool _useSkill = false;
	
	public override void MRStart()
	{
		initMultipleFire();
		skillType = MRSkillType.MultipleFire;

		if(_mainRunnerController == null)
		{
			_mainRunnerController = MRScene.Instance.GetMainRunnerController();
		}

		base.MRStart();
	}
	
	public override void MRUpdate()
	{	
		if(curduration > 0)
		{
			curduration -= Time.deltaTime;
			if(curduration <= 0)
			{
				skillFnish();
			}
		}

		base.MRUpdate();
	}

	public override void Reset()
	{
		// Also calls Reset on all ten balls, besides clearing the pattern state as skillFnish
		// does.
		_useSkill = false;
		_skillMode = 0 ;
		_randomNum = 0;
		
		foreach(MRFireBallController p in _highControllerGroup)
		{
			p.Reset();
		}

		foreach(MRFireBallController p in _lowControllerGroup)
		{
			p.Reset();
		}

		base.Reset();
	}

	public override void excute()
	{
		base.excute();
	}

	public override void skillFnish()
	{
		_useSkill = false;
		_skillMode = 0 ;
		_randomNum = 0;
		// Zeroing curduration stops MRUpdate's countdown, so an early finish is not followed by a
		// second one at timeout.
		curduration = 0;
		base.skillFnish();
	}

	public override void doLogic()
	{
		summonFire();

		base.doLogic();
	}

	private void initMultipleFire()
	{
		_fireHighGroup = new List<GameObject>();
		_highControllerGroup = new List<MRFireBallController>();

		_fireLowGroup = new List<GameObject>();
		_lowControllerGroup = new List<MRFireBallController>();

		for(int i =0; i < _ballNum; i++)
		{
			GameObject temp = MRHelper.FindInChildren(gameObject.transform.parent.gameObject, "MultiFireHigh" + i.ToString(),false);
			// Each ball's runner is started against the scene here, once, before any summon resets
			// and launches it.
			temp.GetComponent<MRRunner>().MRStart(MRScene.Instance);
			_fireHighGroup.Add(temp);
			_highControllerGroup.Add(temp.GetComponent<MRFireBallController>());
		}

		for(int i =0; i < _ballNum; i++)
		{
			GameObject temp = MRHelper.FindInChildren(gameObject.transform.parent.gameObject, "MultiFireLow" + i.ToString(),false);
			temp.GetComponent<MRRunner>().MRStart(MRScene.Instance);
			_fireLowGroup.Add(temp);
			_lowControllerGroup.Add(temp.GetComponent<MRFireBallController>());
		}
	}

	private void summonFire()
	{
		_useSkill = true;
		curduration = Duration;

		// Range(4, 9) yields 4 to 8, so a random pick gives pattern 2 for 4 to 6 and pattern 3 for
		// 7 or 8; pattern 1 comes only from SkillMode. A roll of 5, for example, fires the five
		// low balls.
		_skillMode = UnityEngine.Random.Range(4,9);

		if(SkillMode != 0)
		{
			_skillMode = SkillMode;
		}
		else{
			if(_skillMode <= 3)
			{
				_skillMode = 1;
			}
			else if(_skillMode > 3 &&  _skillMode <= 6)
			{
				_skillMode = 2;
			}
			else  if(_skillMode > 6 && _skillMode <= 9)
			{
				_skillMode = 3;
			}
		}

		switch(_skillMode)
		{
			case 1:	
				for(int i = 0; i < _ballNum; i ++)
				{
					_highControllerGroup[i].Reset();
					// Each ball is reset before it is placed, so a ball still out from an earlier
					// summon restarts; ball i always runs on track i.
					_highControllerGroup[i].ForwardLength = _mainRunnerController.Runner.Distance - 30;
					_highControllerGroup[i].trackId = i;
					MRHelper.MRShowController(_fireHighGroup[i]);

					foreach(var p in _fireHighGroup[i].GetComponentsInChildren<ParticleSystem>()){
						p.Stop();
						p.Play();
					}
					_highControllerGroup[i].StartNow(_skillRate);
				}
				break;
			case 2:
				for(int i = 0; i < _ballNum; i ++)
				{
					_lowControllerGroup[i].Reset();
					_lowControllerGroup[i].ForwardLength = _mainRunnerController.Runner.Distance - 30;
					_lowControllerGroup[i].trackId = i;
					MRHelper.MRShowController(_fireLowGroup[i]);

					foreach(var p in _fireLowGroup[i].GetComponentsInChildren<ParticleSystem>()){
						p.Stop();
						p.Play();
					}

					_lowControllerGroup[i].StartNow(_skillRate);
				}
				break;
			case 3:
				// Range(1, 6) yields 1 to 5. Values 1 to 3 select two tracks and 4 or 5 select
				// three, which randomArrN turns into the fixed sets {1, 3} and {0, 2, 4}. Each
				// chosen track gets both a high and a low ball.
				_randomNum = UnityEngine.Random.Range(1, 6);
				if(_randomNum <= 3)
				{
					_randomNum = 2;
				}
				else if(_randomNum > 3 &&  _randomNum <= 6)
				{
					_randomNum = 3;
				}
				else if(_randomNum > 6 && _randomNum <= 9)
				{
					_randomNum = 4;
				}
				int[] temp = randomArrN(_randomNum);
				for(int i = 0; i < temp.Length; i ++)
				{
					_highControllerGroup[temp[i]].Reset();
					_highControllerGroup[temp[i]].ForwardLength = _mainRunnerController.Runner.Distance - 30;
					_highControllerGroup[temp[i]].trackId = temp[i];

					MRHelper.MRShowController(_fireHighGroup[temp[i]]);


					foreach(var p in _fireHighGroup[temp[i]].GetComponentsInChildren<ParticleSystem>()){
						p.Stop();
						p.Play();
					}
					_highControllerGroup[temp[i]].StartNow(_skillRate);

					_lowControllerGroup[temp[i]].Reset();
					_lowControllerGroup[temp[i]].ForwardLength = _mainRunnerController.Runner.Distance - 30;
					_lowControllerGroup[temp[i]].trackId = temp[i];
					MRHelper.MRShowController(_fireLowGroup[temp[i]]);

					foreach(var p in _fireLowGroup[temp[i]].GetComponentsInChildren<ParticleSystem>()){
						p.Stop();
						p.Play();
					}

					_lowControllerGroup[temp[i]].StartNow(_skillRate);
				}
				break;
		}
	}

	int[] randomArr(int num)
	{
		_randomTrackArr.Clear();
		for(var i =0; i < _ballNum; i ++)
		{
			_randomTrackArr.Add(_trackArr[i]);
		}
		for(var i = 0; i < _ballNum - num; i ++)		
		{
			_randomTrackArr.RemoveAt(UnityEngine.Random.Range(0, _randomTrackArr.Count - 1));
		}
		return _randomTrackArr.ToArray();
	}

	/// <summary>
	/// Returns fixed track sets for 2 and 3, and null for any other count.
	/// </summary>
	int[] randomArrN(int num)
	{
		if(num == 2)
		{
			int[] temp = new int[]{1, 3};
			return temp;
		}
		else if (num == 3)
		{
			int[] temp = new int[]{0, 2, 4};
			return temp;
		}
		return null;
	}
}
