/*
 * Serializable level definition: gameplay type and names, achievement goal, win reward, and
 * three-entry scoreForStar and experienceForStar arrays.
 */
using System;



using UnityEngine;



[Serializable]

public class MRLevelData

{
    public int id { get; set; }

    public MRGamePlayType gameplayType;

    public string gameplayName;
    public string assetSceneName;

    public MRLevelAchievementType achivementType;

    public float achivementValue;

    public int winReward;

    public int[] scoreForStar = new int[3];



	//For normal level

    public int[] experienceForStar = new int[3];

}
