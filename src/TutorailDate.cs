using UnityEngine;

/// <summary>
/// One tutorial step; the field names are used as they appear in the data.
/// </summary>
[System.Serializable]
public class TutorailDate {

    // 스텝
    public int step;

    // 말풍선 이미지가 몇번인지 아닌지
    public int animationClip;

    // 하단 설명
    public string discription;

    // 클릭시 바뀔 패널
    public string paneName;

    // 클릭할 버튼
    public string buttonName;

	// 추가조건
	public TutorailConditionType extraCondition;

	// 조건파라미터
	public int conditionParam;

    // 스킵버튼 이름
    public string skipButtonName;


    public TutorailDate()
    {
    }

    /// <summary>
    /// skipButtonName is not cleared here.
    /// </summary>
    public void init()
    {
        step = 0;
        animationClip = 0;
        discription = string.Empty;
        paneName = string.Empty;
        buttonName = string.Empty;
        extraCondition = TutorailConditionType.FinishLevel;
        conditionParam = 0;
    }
}
