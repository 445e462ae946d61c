/*
 * Top-layer tip panel that shows either a text message with an OK button or a "received" display
 * for one reward type with its amount. MRStart wires the OK press and caches the reward widgets.
 * ShowTip and ShowReceived switch the panel between its text view and its reward view. Pressing OK
 * hides the panel through the UI manager and then runs the callback stored by ShowTip, at most
 * once.
 */
using System;
using UnityEngine;

public class MRUITipPanel : MRUITopBase
{
    /// <summary>
    /// ShowReceived casts its int argument to this enum, so the declaration order fixes the codes:
    /// 0 is coin, 1 is crystal and 2 is energy.
    /// </summary>
    public enum ReceivedType
    {
        Coin,
        Crystal,
        Energy,
    }

    public GameObject _okButton;
    public UILabel _content;

    public bool CanShowReceive { get { return _receivedObj != null; } }

    /// <summary>
    /// This is passed to hideTopUI when OK is pressed. ShowTip takes it from its argument, while
    /// ShowReceived forces it to true.
    /// </summary>
    private bool _backToPopUI;
    private GameObject _receivedObj;
    private GameObject _receivedCoinObj;
    private GameObject _receivedCrystalObj;
    private GameObject _receivedEnergyObj;
    private UILabel _coinLabel;
    private UILabel _crystalLabel;
    private UILabel _energyLabel;

    private Action _okAction;

    /// <summary>
    /// MRStart的时候就初始化
    /// </summary>
    public override void MRStart()
    {
        base.MRStart();

        // onPress fires on both press and release, and OkButtonDonw acts only on the press.
        UIEventListener.Get(_okButton).onPress = OkButtonDonw;

        _receivedObj = MRHelper.FindInChildren(gameObject, "Received", true);
        // When a Received child exists, its Coins, Crystals and Energy children and their amount
        // labels are all looked up here and then used without checks.
        if (_receivedObj != null)
        {
            _receivedCoinObj = MRHelper.FindInChildren(_receivedObj, "Coins", true);
            _coinLabel = MRHelper.FindInChildren(_receivedCoinObj, "Label_AmountCoins", true).GetComponent<UILabel>();
            _receivedCrystalObj = MRHelper.FindInChildren(_receivedObj, "Crystals", true);
            _crystalLabel = MRHelper.FindInChildren(_receivedCrystalObj, "Label_AmountCrystals", true).GetComponent<UILabel>();
            _receivedEnergyObj = MRHelper.FindInChildren(_receivedObj, "Energy", true);
            _energyLabel = MRHelper.FindInChildren(_receivedEnergyObj, "Label_AmountEnergy", true).GetComponent<UILabel>();
        }
    }

    public void OkButtonDonw(GameObject obj, bool pressed)
    {
        if (pressed)
        {
            Action okAction = _okAction;
            _okAction = null;
            // Because the panel is hidden before the callback runs, a callback that calls ShowTip
            // keeps its newly stored action.
            _uiManager.hideTopUI(MRUIType.UITip, 0.25f, _backToPopUI);
            if(okAction != null)
            {
                // The callback is cleared before it runs so a later press cannot fire it a second
                // time.
                okAction();
            }
        }
    }

    public void ShowTip(string content, bool backToPopUI = false, Action okAction = null)
    {
        // Any callback still pending from an earlier tip is replaced here, or cleared when
        // okAction is null.
        _okAction = okAction;
        if(_receivedObj != null)
        {
            _receivedObj.SetActive(false);
        }
        if (!_content.gameObject.activeSelf)
        {
            _content.gameObject.SetActive(true);
        }
        _okButton.SetActive(true);
		_content.text = content;
        _backToPopUI = backToPopUI;
    }

    public void HideButton()
    {
        // With the button hidden, no press can reach OkButtonDonw, so the stored callback stays
        // pending until the next ShowTip.
        _okButton.SetActive(false);
    }

    /// <param name="type">领取的类型，0-金币，1-水晶，2-精力</param>
    public void ShowReceived(int type, int amount)
    {
        // This needs the Received child (see CanShowReceive). It swaps the text view for the
        // reward view and leaves the OK button and the pending callback untouched.
        if (!_receivedObj.activeSelf)
        {
            _receivedObj.SetActive(true);
        }
        if (_content.gameObject.activeSelf)
        {
            _content.gameObject.SetActive(false);
        }
        _backToPopUI = true;
        // Exactly one reward group is made visible. A type outside 0 to 2 matches no case and
        // leaves the groups as they were.
        switch ((ReceivedType)type)
        {
            case ReceivedType.Coin:
                _receivedCoinObj.SetActive(true);
                _receivedCrystalObj.SetActive(false);
                _receivedEnergyObj.SetActive(false);
                _coinLabel.text = amount.ToString();
                break;
            case ReceivedType.Crystal:
                _receivedCoinObj.SetActive(false);
                _receivedCrystalObj.SetActive(true);
                _receivedEnergyObj.SetActive(false);
                _crystalLabel.text = amount.ToString();
                break;
            case ReceivedType.Energy:
                _receivedCoinObj.SetActive(false);
                _receivedCrystalObj.SetActive(false);
                _receivedEnergyObj.SetActive(true);
                _energyLabel.text = amount.ToString();
                break;
        }
    }
}
