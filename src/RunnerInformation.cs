/*
 * Defines serializable tuning data for runners: speeds and accelerations per state, plus action
 * timings, all editable as public fields. MRRunnerInfos gathers five RunnerInfo entries. Its Awake
 * sorts them so the main runner comes first, and AssignNames then gives every entry a name and ID.
 * Awake must therefore run before AssignNames or runnerInfos, which are null until then.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// runner暂停的时候的信息
/// </summary>
[System.Serializable]
public class PrepareStayInfo
{
    public float _minSpeed = 0;//暂停的时候的人物的速度
    public float _unControlTime = 0.5f;//暂停的时候是无法控制的时间
    public float _stayTime = 2f;//暂停的时间
    public float _maxSpeed = 12;
    public float _acc = 12;
    /// <summary>
    /// Each of these arrays holds three values, so code indexing them must stay within 0–2.
    /// </summary>
    public float[] _dashMaxSpeed = new float[3] { 11, 12, 13 };
    public float[] _dashAcc = new float[3] { 10, 11, 12 };
    public float _staggerMaxSpeed = 8;
    public float _staggerAcc = 8;
}
/// <summary>
/// runner正常的时候的信息
/// </summary>
[System.Serializable]
public class NormalInfo
{
    public float _normalSpeed = 10;
    public float _normalAcc = 10;
    public float _MoveSpeed = 20;
    public float _minCollisionSpeedLead = 5f;
}
/// <summary>
/// runner受到追赶的时候的状态
/// </summary>
[System.Serializable]
public class CompensateInfo
{
    public float _dashMaxSpeed = 12;
    public float _dashLastTime = 2;
    public float _speedUp = 12;
    public float _speedUpLastTime = 2;
    public float _behindDistance = 5f;
}
/// <summary>
/// runner追赶其他人的状态的时候
/// </summary>
[System.Serializable]
public class AiSpeedInfo
{
    public float _normalLastTime = 2;
    public float _unNormalLastTime = 2;
    public float _unNormalSpeed = 12;
    public float _normalSpeed = 10;
}
/// <summary>
/// runner的信息集合
/// </summary>
[System.Serializable]
public class RunnerInfo : System.IComparable
{
    public PrepareStayInfo _prepareStayInfo = null;
    public NormalInfo _normalInfo = null;
    public CompensateInfo _compensateInfo = null;
    public AiSpeedInfo _aiSpeedInfo = null;
    public bool _isMainRunner = false;
    /// <summary>
    /// −1 is the default before a track is assigned.
    /// </summary>
    public int _trackId = -1;
    public string CharacterName { get; set; }
    public int CharacterId { get; set; }
    #region Icomparable 接口
    // 该排序仅将_isMainRunner == true的值放在最前面，其他值不做排序
    public int CompareTo(object obj)
    {
        // CompareTo returns 1 when the other entry is the main runner and −1 when this one is. Two
        // main runners also give 1. A null or non-RunnerInfo argument leaves tempRunnerInfo null,
        // and the next line throws.
        RunnerInfo tempRunnerInfo = obj as RunnerInfo;

		if (tempRunnerInfo._isMainRunner) {return 1; }
		else if (this._isMainRunner) {return -1; }
		else { return 0; }
    }
    #endregion
}

[System.Serializable]
public class RunnerActionInfo
{
    public float preActionTime = 0;
    public float lastTime = 0;

    public RunnerActionInfo(float preTime, float lastTime)
    {
        this.preActionTime = preTime;
        this.lastTime = lastTime;
    }
}
/// <summary>
/// 以下为角色受伤，冲撞等动作
/// </summary>
[System.Serializable]
public class RunnerActionInfos
{
    /// <summary>
    /// In each pair, the first value is preActionTime and the second is lastTime.
    /// </summary>
    public RunnerActionInfo lightHurtInfo = new RunnerActionInfo(0.1f, 1f);//轻伤信息
    public RunnerActionInfo mediumHurtInfo = new RunnerActionInfo(0.1f, 1f);//中伤信息
    public RunnerActionInfo bigHurtInfo = new RunnerActionInfo(0.1f, 1f);//重伤信息
    public RunnerActionInfo hugeHurtInfo = new RunnerActionInfo(0.1f, 1.5f);//死亡信息
    public float bargeNormalTime = 0.8f;//普通等级碰撞的时间
    public float bargeMiddleTime = 0.8f;//中等碰撞的时间
    public float bargeBigTime = 0.8f;//红色碰撞的时间，很剧烈
    public float bargeHugeTime = 0.8f;//蓝色碰撞的时间，爆炸的那种
    public float staggerTime = 0.3f;//原地踏步的时间
    public float jumpTime = 0.8f;//跳跃的时间
    public float jumpHighTime = 0.7f;//跳跃高点的时间
    public float dashTime = 5;//突进的时间
    public float stateTime = 0.2f;//用程序的来 控制的时间，确保动作完全切换完毕
}
/// <summary>
/// 所有选手的信息都汇总在这里，随机选角
/// </summary>
public class MRRunnerInfos : MonoBehaviour
{
    /// <summary>
    /// Stays null until Awake copies the sorted list into it.
    /// </summary>
    private RunnerInfo[] _runnerInfos = null;
    public RunnerInfo info_runner0 = new RunnerInfo();
    public RunnerInfo info_runner1 = new RunnerInfo();
    public RunnerInfo info_runner2 = new RunnerInfo();
    public RunnerInfo info_runner3 = new RunnerInfo();
    public RunnerInfo info_runner4 = new RunnerInfo();

    public RunnerActionInfos actionInfos = new RunnerActionInfos();
    /// <summary>
    /// Holds up to five names. AssignNames draws random indices from this array.
    /// </summary>
    public string[] availableCharacters = new string[5];//当前可供选择的所有角色
    void Awake()
    {
        List<RunnerInfo> over = new List<RunnerInfo>();
        over.Add(info_runner0);
        over.Add(info_runner1);
        over.Add(info_runner2);
        over.Add(info_runner3);
        over.Add(info_runner4);
        // List.Sort uses RunnerInfo.CompareTo to move the main runner to index 0. List.Sort is not
        // stable, so the other four may change order. If no entry is main, index 0 still gets
        // treated as main later.
        over.Sort();

        _runnerInfos = over.ToArray();
    }

    /// <summary>
    /// Picks Length − 1 distinct random indices whose names differ from mainCharacterName. With 5
    /// runners, that means 4 indices from 0–4. If the main name sits at index 2, the picks are some
    /// order of {0,1,3,4}. The loop only ends once enough such indices exist, and a null entry
    /// throws on Equals.
    /// </summary>
    public void AssignNames(string mainCharacterName)
    {/// 分配角色名字
        List<int> randoms = new List<int>();
        while (randoms.Count < _runnerInfos.Length - 1)
        {/// 只需要随机取出_runnerInfos.Length-1位置的名字
            // Unity's integer Random.Range excludes the maximum, so the index is always valid for
            // the array.
            int index = Random.Range(0, availableCharacters.Length);
            if (!availableCharacters[index].Equals(mainCharacterName) && !randoms.Contains(index))
            {
                randoms.Add(index);
            }
        }
        _runnerInfos[0].CharacterName = mainCharacterName;
        // The main runner always gets ID 0, whatever its position in availableCharacters. The
        // other runners get their array index as ID.
        _runnerInfos[0].CharacterId = 0;
        for (int i = 1; i < _runnerInfos.Length; ++i)
        {
            _runnerInfos[i].CharacterName = availableCharacters[randoms[i - 1]];
            _runnerInfos[i].CharacterId = randoms[i - 1];
        }
    }

    /// <summary>
    /// Returns the array itself, not a copy, so changes made by callers affect the stored entries.
    /// </summary>
    public RunnerInfo[] runnerInfos
    {
        get
        {
            return _runnerInfos;
        }
    }
}
