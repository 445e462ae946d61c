/*
 * Summons boar NPCs onto tracks 30 units behind the main runner's distance, from a pool of up to
 * five MRNPC_Summon_N objects under the MRData singleton. Mode 1 starts several boars at once and
 * finishes immediately. Mode 2, which extra skills also use, finishes at once too, but it sets
 * _useEndConditon so that MRUpdate releases one boar per second until Reset clears the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MRSkillPigGroup : MRSkillBase
{
	private List<MRNPCControllerBase> _summonBoars;
	public List<MRNPCControllerBase> BanBoars = new List<MRNPCControllerBase>();
	
	int[] _randomTrackId = new int[]{0,1,2,3,4};
	List<int> _randomTrackArr = new List<int>();
	private int _preTrackID = -1;

	public int SkillMode = 1;
	private int _summonOneIndex;
	private float _deltaTime;
	private int _boarCount = 1;
	
	private const int STARTCOUNT = 1;
	private const int MAXCOUNT = 5;
	public float DELTARATE = 0.01f;
	private const float DeltaTime = 1f;

	private MRRunnerController _mainRunnerController;

	public override void MRStart()
	{
		_summonBoars = new List<MRNPCControllerBase>();
		
		for (int i = 0; i < MAXCOUNT; i++) {
			
			// Names run from MRNPC_Summon_1 upward, and the first missing name ends the pool, so
			// it may hold fewer than MAXCOUNT boars.
			GameObject boar = MRHelper.FindInChildren(Singleton<MRData>.Instance.gameObject, "MRNPC_Summon_" + (i+1).ToString(),false);
			
			if (boar == null)
				break;
			
			MRNPCControllerBase boarC = boar.GetComponent<MRNPCControllerBase>();
			boarC.justForSummon = true;			
			_summonBoars.Add(boarC);
		}
		
		skillType = MRSkillType.Summon;
		base.MRStart();
	}
	
	public override void MRUpdate()
	{	
		// Pressing Q calls excute directly.
		if (Input.GetKeyDown(KeyCode.Q)){
			excute();
		}

		if (_useEndConditon)
		{
			summonOneLogic();
		}
		base.MRUpdate();
	}

	public override void Reset()
	{
		_deltaTime =0;
		_useEndConditon = false;
		_summonOneIndex = 0;
		_preTrackID = -1;

		base.Reset();
	}

	public void ResetBoarCount()
	{
		_boarCount = 1;
	}
	public override void excute()
	{
		base.excute();
	}
	void summonAll()
	{
		MRHelper.RandomizeInt(_randomTrackId);

		// Range(2, Count) yields 2 to Count - 1, and the loop starts boars num down to 0, so num +
		// 1 boars appear; a pool of five gives 3 to 5. Boar i takes entry i of _randomTrackId
		// after MRHelper.RandomizeInt has been applied to it.
		int num = UnityEngine.Random.Range( 2, _summonBoars.Count);
				
		for (int i = num; i >= 0 ; i--) {
			var forwardLength = MRScene.Instance.GetMainRunnerController().Distance() - 30;
			_summonBoars[i].StartAsSummon(_randomTrackId[i], (forwardLength > 0 ? forwardLength : 0), false, 1f);
		}

		skillFnish();
	}

	void summonOne()
	{	
		_deltaTime = DeltaTime;
		_useEndConditon =true;	
		_summonOneIndex = 0;		
		
		_boarCount = 1;
		skillFnish();
	}

	public void summonOneLogic()
	{	
		// One second passes between releases, and the first boar appears one second after
		// summonOne.
		if(_deltaTime >= 0)
		{
			_deltaTime -= Time.deltaTime;
			if(_deltaTime < 0)
			{
				_deltaTime = DeltaTime;
				
				_randomTrackArr.Clear();

				if(_mainRunnerController == null)
				{
					_mainRunnerController = MRScene.Instance.GetMainRunnerController();
				}

				int mainRunnerTrackID = _mainRunnerController.Runner.TrackLine.trackId;

				// Candidates are tracks 0 to 4, minus the previous boar's track and the track of
				// each living BanBoar.
				for(int i = 0; i < 5; i ++)
				{
					if(i == _preTrackID)
					{
						continue;
					}

					if(!_randomTrackArr.Contains(i))
					{
						_randomTrackArr.Add(i);
					}
				}

				for(int i = 0; i < BanBoars.Count; i ++)
				{
					if(!BanBoars[i].IsDead)
					{
						_randomTrackArr.Remove(BanBoars[i].Runner.TrackLine.trackId);
					}				
				}

				int pos = mainRunnerTrackID;
				int available = _randomTrackArr.Count;
				// Only the pass with i = 3 decides pos: it picks entry ceil(result / 3), so every
				// candidate gets three chances except the last, which gets two. With 4 candidates,
				// result 7 picks the third. If no candidate is left, pos stays the main runner's
				// track.
				int result=UnityEngine.Random.Range(1, 3 * available);//随机结果
				for (int i = 1; i < 3 + 1; i++)//逐步判断
				{
					for (int j = 1; j < available + 1; j++)
					{
						if (result <= j * i)
						{
							_preTrackID = pos = _randomTrackArr[j - 1];
							break;
						}
					}
				}

				_randomTrackArr.Clear();

				// Boars are reused in turn. While _boarCount is below MAXCOUNT, each release adds
				// DELTARATE to _ownRate, so each of the first four releases lowers the rate of the
				// next boar.
				_summonBoars[_summonOneIndex % _summonBoars.Count].StartAsSummon(pos, (_mainRunnerController.Distance() - 30 > 0 ? _mainRunnerController.Distance() - 30 : 0), false, _skillRate - _ownRate);
				if(_boarCount < MAXCOUNT)
				{
					_ownRate += DELTARATE;
					_boarCount ++;
				}
				_summonOneIndex++;
			}
		}
	}
	
	public override void doLogic()
	{
		if(IsExtraSkill)
		{
			summonOne();
		} else
		{
			switch (SkillMode) {
		case 1:	
			summonAll();
				break;
			case 2:
				summonOne();
				break;
			}
		}
		

		base.doLogic();
	}
}
