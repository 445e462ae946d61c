using UnityEngine;
/// <summary>
/// Holds one flying score popup, its position tween and its label.
/// </summary>
public class RewardScore
{
    /// <summary>
    ///  飞舞的Object
    /// </summary>
    public GameObject RewardScoreObj;

    /// <summary>
    ///  计算飞行中心点的位置
    /// </summary>
    public TweenPosition RewardScoreTweenPos;

    /// <summary>
    /// 飞舞中分数个数
    /// </summary>
    public UILabel ScoreNum;
}
