/*
 * Holds one achievement's UI references and progress counters. MRStart gives it three empty star
 * slots and sets the mission state to not complete.
 */
using UnityEngine;

public class Achievement
{
	public int _id = -1;
	public int _completeNum;
	public int _starNum;
	
	public UISprite[] _stars;
	public GameObject _condition;
	public GameObject _discription;
	public GameObject _progressBar;
	public GameObject _reward;
    public GameObject _rewardCoins;
    public GameObject _rewardCrystals;
	public GameObject _collectButton;
	public GameObject _completedUI;
	
	public MissionState _missionState;
	public void MRStart()
	{
		// Replaces any assigned star array with three empty slots.
		_stars = new UISprite[3];
		_missionState = MissionState.NOCOMPLETE;
	}
	
}
