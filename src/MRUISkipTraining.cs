/*
 * A popup that shows the crystal price of skipping the current upgrade timer and closes itself
 * once the timer is nearly done. MREnter turns on a per-frame refresh and MRLeave turns it off.
 * While it is on, MRUpdate looks up the selected monster's level data and the stage selection
 * screen, then turns that screen's remaining seconds into a crystal price. The cancel button also
 * closes the popup.
 */
using System;
using UnityEngine;

public class MRUISkipTraining : MRUIPopBase
{

	public GameObject OKBtn;

	public GameObject CancelBtn;

	public GameObject CloseBtn;

	private UILabel _priceCost;

	private MRUIStageSelection _uiStageSelection;

	private MRMonsterProfile _monsterProfile;

	private MonsterLevelInfo _monsterInfo;

	private bool _needUpdatePrice;

	private int crystalCount = 10;

	public override void MRStart()
	{
		OKBtn = MRHelper.FindInChildren(gameObject, "okButton", false);

		CancelBtn = MRHelper.FindInChildren(gameObject, "CancelButton", false);

		_priceCost = MRHelper.FindInChildren((gameObject), "Label_UpgradeCost", false).GetComponent<UILabel>();

		UIEventListener.Get(this.CancelBtn).onClick = new UIEventListener.VoidDelegate(OnClosePanelBtnClick);

		base.MRStart();
	}

	public override void MREnter()
	{
		_needUpdatePrice = true;

		base.MREnter();
	}

	public override void MRLeave()
	{
		_needUpdatePrice = false;

		base.MRLeave();
	}

	public override void MRReset()
	{
		base.MRReset();
	}

	public override void MRUpdate()
	{
		if (_needUpdatePrice)
		{
			// These are looked up on the first refreshed frame and kept afterwards, since no
			// method shown here clears them.
			if (_monsterProfile == null || _monsterInfo == null)
			{
				// The monster id is the selected character id plus Global.MONSTER_INDEX_START.
				int monsterXmlId = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START;

				MRCharacterProfile cp = Singleton<MRData>.Instance.UserProfile.CharacterProfile;

				_monsterProfile = cp.GetMRMonsterProfile(monsterXmlId);

				_monsterInfo = _monsterProfile.GetMonsterLevelInfo;
			}

			if (_uiStageSelection == null)
			{
				_uiStageSelection = (MRUIStageSelection)_uiManager.UIs[Convert.ToInt32(MRUIType.UIStageSlection)];
			}

			// The price label follows UpgradeTimeInSecond on the stage selection screen, so it
			// keeps counting down while the popup is open.
			_priceCost.text = UpgradeTimeCrystalMgr.Instance.GetCrystalByTime(_uiStageSelection.UpgradeTimeInSecond).ToString();

			// With under 3 seconds left the popup hides itself, after the label has already been
			// written for this frame.
			if (_uiStageSelection.UpgradeTimeInSecond < 3)
			{
				_uiManager.hidePopUI(MRUIType.UISkipTraining);
			}
		}
		base.MRUpdate();
	}

	void HidePanel()
	{
		MRHelper.MRHideController(this.gameObject);
	}

	void ShowPanel()
	{
		MRHelper.MRShowController(this.gameObject);
	}

	void OnClosePanelBtnClick(GameObject go)
	{
		_uiManager.hidePopUI(MRUIType.UISkipTraining);
	}
}
