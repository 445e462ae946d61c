/*
 * Popup that shows the ad reward amount from MRAdFyber.adRewardCrystal and, when its OK button is
 * released, closes itself and opens the win/lose popup.
 */
using UnityEngine;

public class MRUIReward : MRUIPopBase {

    public GameObject _okButton;
    public UILabel _crystalText;

    public override void MRStart()
    {
        _okButton = MRHelper.FindInChildren(this.gameObject, "buttonOK", true);
        _crystalText = MRHelper.FindInChildren(this.gameObject, "Label_CrystalAmount", true).GetComponent<UILabel>();
        // The amount is written once at start, so later changes to adRewardCrystal are not shown.
        _crystalText.text = MRAdFyber.adRewardCrystal.ToString();

        UIEventListener.Get(_okButton).onPress = OKButtonClick;

        base.MRStart();
    }

    void OKButtonClick(GameObject go, bool pressed)
    {
        // The button acts on release (pressed is false), not on the initial press.
        if (!pressed)
        {
            _uiManager.hidePopUI(MRUIType.UIReward, 0.25f, false);
            _uiManager.openPopUI(MRUIType.UIWinLose, 0.3f, false);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
        }
    }

    public override void MREnter()
    {
        base.MREnter();
    }

    public override void MRLeave()
    {
        base.MRLeave();
    }

    public override void MRReset()
    {
        base.MRReset();
    }

    public override void MRUpdate()
    {
        base.MRUpdate();
    }
}
