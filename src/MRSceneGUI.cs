using UnityEngine;

/// <summary>
/// The race HUD beside the race cameras: it starts the in-game UIManager (which starts every
/// screen, the results popup too) and holds the HUD panels the race and the tutorial show and
/// hide. The panels are set in the scene; the combo, score and countdown displays are not among
/// them.
/// </summary>
public class MRSceneGUI : MonoBehaviour
{
	public UIManager uiManager;
	public bool enableMinimap = true;
	public GameObject MinimapPanel;
	public GameObject DashPanel;
	public GameObject ScoreGoldPanel;
	public GameObject TutorialCollecting;
	public GameObject TutorialSwipeLeft;
	public GameObject TutorialSwipeRight;
	public GameObject TutorialSwipeUp;
	public GameObject TutorialSwipeLup;
	public GameObject TutorialAttackLeft;
	public GameObject TutorialAttackRight;
	public GameObject TutorialRelease;
	public GameObject tutorialArrowsLaneGlowWarning;
	public GameObject tutorialMovingCake;
	public GameObject tutorialSkill;

	public void MRStart()
	{
		if (uiManager == null && MRScene.Instance.InGameGUI != null)
		{
			uiManager = MRScene.Instance.InGameGUI.GetComponentInChildren<UIManager>(true);
		}
		if (uiManager != null)
		{
			uiManager.MRStart();
		}
	}

	public void LeavingGUI()
	{
	}

	public void StartCountDown()
	{
	}

	/// <summary>The main runner finished: the in-race panels go.</summary>
	public void EndRace()
	{
		MRHelper.MRHideController(DashPanel);
		MRHelper.MRHideController(MinimapPanel);
	}

	/// <summary>The race is over; the results popup opens itself on the Ended race event.</summary>
	public void EndedRace()
	{
	}

	public void Reset()
	{
		MRHelper.MRShowController(DashPanel);
	}

	public void ShowCombo(int combo, int coins, int score)
	{
	}

	public void HidCombo()
	{
	}

	/// <summary>A score won at a place in the race. No flying label is drawn; the counter takes the score.</summary>
	public void ShowRewardScore(Vector3 position, int score, bool positive)
	{
		MRScene.Instance.Counter.Score += score;
	}
}
