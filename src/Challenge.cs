using UnityEngine;

/// <summary>
/// One row of MRUIDailyChallenge; id is the index of its challenge profile.
/// </summary>
public class Challenge
{
    public int id;
    public GameObject _gameobject;
    public GameObject _closeBtn;
    public GameObject _collectBtn;
    public UILabel _name;
    public UILabel _discription;
    public UILabel _progressLabel;
    public UILabel _rewardLabel;
    public UISlider _progressSlider;
}
