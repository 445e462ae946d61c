/*
 * Shared top bar of the menus. It shows coin, crystal, friendship and relive balances, the player
 * level with an experience bar, and the total star count, and its buttons open the shop, sale
 * offer and user info popups. MRStart looks up the widgets once, wires the button handlers,
 * parents the bar under the anchor and places it by Global.startType, then calls RefreshUserInfo.
 * Each RefreshUserInfo first compares the profile balances with the numbers still on the labels to
 * animate the change, then writes the new values. SetUserData starts a coroutine that loads the
 * profile picture, downloading it once and caching it in Global.PlayerTexture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MRUICommonMenu : MRUICommonBase
{
    private const string PlayerProfileHeadKey = "PlayerProfileHeadKey";
    /// <summary>
    /// Balance labels. Their current text also serves as the previous value that ShowAddCoinAndGold
    /// subtracts from, so it must parse as an integer or int.Parse throws.
    /// </summary>
    private UILabel _coinLabel;
    private UILabel _goldLabel;
    private UILabel _friendshipLabel;
    private UILabel _reliveLabel;

    /// <summary>
    /// Floating change labels, one per currency, animated by the matching position and color tweens
    /// below. The friendship and relive ones stay null when their group is absent.
    /// </summary>
    private UILabel _addCoinLabel;
    private UILabel _addGoldLabel;
    private UILabel _addFriendshipLabel;
    private UILabel _addReliveLabel;

    private TweenPosition _addCoinTweenP;
    private TweenPosition _addGoldTweenP;
    private TweenPosition _addFriendshipTweenP;
    private TweenPosition _addReliveTweenP;

    private TweenColor _addCoinTweenC;
    private TweenColor _addGoldTweenC;
    private TweenColor _addFriendshipTweenC;
    private TweenColor _addReliveTweenC;

    /// <summary>
    /// Parent used by ChangeParent(true); _anchor, found under the UI manager, is the parent for
    /// false.
    /// </summary>
    private Camera _camera;
    private GameObject cameraGO;

    /// <summary>
    /// GUI EXP
    /// </summary>
    private GameObject _guiExp;

    /// <summary>
    /// Player Level.
    /// </summary>
    private UILabel _levelLabel;

    /// <summary>
    /// Material for fill XP.
    /// </summary>
    private Material _expMaterial;

    /// <summary>
    /// The purchase coin button.
    /// </summary>
    private GameObject AddCoinBtn;

    /// <summary>
    /// The purchase crystal button.
    /// </summary>
    private GameObject AddGoldBtn;

    /// <summary>
    /// The purchase tires button.
    /// </summary>
    private GameObject AddTiresBtn;

    /// <summary>
    /// The purchase friendship button.
    /// </summary>
    private GameObject AddFriendshipBtn;

    private GameObject AddReliveBtn;
    /// <summary>
    /// The limit sale refresh button.
    /// </summary>
    private GameObject _limitSaleButton;
    private GameObject _anchor;

    private GameObject _guiRevivePointObj;

    private MRUIShopMgr mMRUIShopMgr;

    /// <summary>
    /// _uiOrder starts at 2 and MRStart decrements it, so the bar's x offset becomes
    /// MRUILogo._width times 1, or times 2 for the stage selection start. _uiOrderPre keeps the
    /// initial 2 for ResetUIOrder.
    /// </summary>
    private int _uiOrderPre = 2;
    private int _uiOrder = 2;

    /// <summary>
    /// Picture from the prefab, saved in MRStart and shown again while a profile image downloads.
    /// </summary>
    private Texture _oldTexture;

    private int currentFatige;
    private bool _isFirst;

    private UILabel _totalStarLabel;
    private string _nickName;
    private UITexture _picture;

    public override void MRStart()
    {
        base.MRStart();
        // Runs on every MRStart call. With the initial 2 this leaves 1, which the placement at the
        // end of the method multiplies by MRUILogo._width.
        _uiOrder--;

        _camera = this._uiManager.gameObject.GetComponentInChildren<Camera>();
        this._anchor = MRHelper.FindInChildren(this._uiManager.gameObject, "Anchor", false);
        this.mMRUIShopMgr = (MRUIShopMgr)_uiManager.getUIByType(MRUIType.UIShop);

        this.cameraGO = this._uiManager.bgCamera;

        this._coinLabel = MRHelper.FindInChildren(this.gameObject, "Label_Coin", false).GetComponent<UILabel>();
        this._goldLabel = MRHelper.FindInChildren(this.gameObject, "Label_Gold", false).GetComponent<UILabel>();

        // The friendship and relive groups are optional. Without them their labels, tweens and buy
        // buttons stay null, and the refresh code skips them.
        GameObject guiFriendship = MRHelper.FindInChildren(this.gameObject, "gui_Friendship", false);           //好友点

        if (guiFriendship != null)
        {
            _friendshipLabel = MRHelper.FindInChildren(guiFriendship, "Label_Friendship", false).GetComponent<UILabel>();
            _addFriendshipLabel = MRHelper.FindInChildren(guiFriendship, "Label_AddFriendship", false).GetComponent<UILabel>();

            AddFriendshipBtn = MRHelper.FindInChildren(guiFriendship, "gui_BuyFriendship", false);

            // Tweens are taken from the label or its children and rewound here, so no stale change
            // indicator shows before the first refresh.
            _addFriendshipTweenP = _addFriendshipLabel.GetComponentInChildren<TweenPosition>();
            _addFriendshipTweenP.ResetToBeginning();
            _addFriendshipTweenC = _addFriendshipLabel.GetComponentInChildren<TweenColor>();
            _addFriendshipTweenC.ResetToBeginning();
        }

        GameObject guirelive = MRHelper.FindInChildren(this.gameObject, "gui_Relive", false);           //续命点

        if (guirelive != null)
        {
            _reliveLabel = MRHelper.FindInChildren(guirelive, "Label_Relive", false).GetComponent<UILabel>();
            _addReliveLabel = MRHelper.FindInChildren(guirelive, "Label_AddRelive", false).GetComponent<UILabel>();

            AddReliveBtn = MRHelper.FindInChildren(guirelive, "gui_BuyRelive", false);

            _addReliveTweenP = _addReliveLabel.GetComponentInChildren<TweenPosition>();
            _addReliveTweenP.ResetToBeginning();
            _addReliveTweenC = _addReliveLabel.GetComponentInChildren<TweenColor>();
            _addReliveTweenC.ResetToBeginning();
        }

        // The coin and crystal change labels are required and carry their tweens on the same
        // object. The variable is reused for the crystal label.
        GameObject _addCoin = MRHelper.FindInChildren(this.gameObject, "Label_AddCoin", false);
        this._addCoinLabel = _addCoin.GetComponent<UILabel>();
        this._addCoinTweenP = _addCoin.GetComponent<TweenPosition>();
        this._addCoinTweenP.ResetToBeginning();
        this._addCoinTweenC = _addCoin.GetComponent<TweenColor>();
        this._addCoinTweenC.ResetToBeginning();

        _addCoin = MRHelper.FindInChildren(this.gameObject, "Label_AddCrystal", false);
        this._addGoldLabel = _addCoin.GetComponent<UILabel>();
        this._addGoldTweenP = _addCoin.GetComponent<TweenPosition>();
        this._addGoldTweenP.ResetToBeginning();
        this._addGoldTweenC = _addCoin.GetComponent<TweenColor>();
        this._addGoldTweenC.ResetToBeginning();

        this._guiExp = MRHelper.FindInChildren(this.gameObject, "gui_Exp", false);
        this._levelLabel = MRHelper.FindInChildren(this.gameObject, "Label_CharacterLevel", false).GetComponent<UILabel>();
        // Renderer.material yields an instance for this renderer, so shifting its texture offset
        // in RefreshUserInfo moves only this bar.
        this._expMaterial = MRHelper.FindInChildren(this.gameObject, "gui_XpBar", false).GetComponent<Renderer>().material;

        _picture = MRHelper.FindInChildren(this.gameObject, "Sprite_PlayerProfile", false).GetComponent<UITexture>();

        if (_picture != null)
        {
            // Kept so LoadUserInfo can put the default picture back before each download.
            _oldTexture = _picture.mainTexture;
        }

        this.AddCoinBtn = MRHelper.FindInChildren(this.gameObject, "gui_BuyCoin", false);
        this.AddGoldBtn = MRHelper.FindInChildren(this.gameObject, "gui_BuyCrystal", false);
        this.AddTiresBtn = MRHelper.FindInChildren(this.gameObject, "gui_BuyTries", false);
        this._limitSaleButton = MRHelper.FindInChildren(this.gameObject, "LimitedTimeOffer", true);

        // The sale button is optional and reacts to clicks, while the buy buttons below react to
        // press events.
        if (null != this._limitSaleButton)
        {
            UIEventListener.Get(this._limitSaleButton).onClick = this.OnLimitSaleButtonClick;
        }
        this._guiRevivePointObj = MRHelper.FindInChildren(this.gameObject, "gui_RevivePoint", false);
        if (_guiRevivePointObj != null)
        {
            // The revive point widget is hidden on this bar when present.
            _guiRevivePointObj.SetActive(false);
        }

        // The coin and crystal buy buttons are registered unconditionally; the tries button is
        // registered only when found.
        UIEventListener.Get(AddCoinBtn).onPress = OnAddCoinBtnPress;
        UIEventListener.Get(AddGoldBtn).onPress = OnAddGoldBtnPress;
        if (this.AddTiresBtn != null)
        {
            UIEventListener.Get(AddTiresBtn).onPress = OnAddTiresBtnPress;
        }

        if (this._guiExp != null)
        {
            UIEventListener.Get(this._guiExp).onPress = this.buttonLogIn;
        }

        _totalStarLabel = MRHelper.FindInChildren(this.gameObject, "Label_StarTotal", false).GetComponent<UILabel>();

        // Both branches parent the bar under the anchor; only the position depends on the start
        // type. With _uiOrder at 1, None, UIStage and UIEndlessSelection put it at x = 1 × width
        // and UIStageSlection at 2 × width. Any other start type keeps the local position that
        // reparenting produced, since Unity preserves the world position.
        if (Global.startType == MRUIType.None)
        {
            this.ChangeParent(false);

            this.gameObject.transform.localPosition = new Vector3(MRUILogo._width * _uiOrder, 0, 0);
        }
        else
        {
            this.ChangeParent(false);

            if (Global.startType == MRUIType.UIStage || Global.startType == MRUIType.UIEndlessSelection)
            {
                this.gameObject.transform.localPosition = new Vector3(MRUILogo._width * _uiOrder, 0, 0);

            }
            else if (Global.startType == MRUIType.UIStageSlection)
            {
                this.gameObject.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrder + 1), 0, 0);
            }
        }

        // Fills the labels. In this first call the change animation compares against whatever
        // numbers the prefab labels hold.
        this.RefreshUserInfo();
    }

    public override void MREnter()
    {
        base.MREnter();
    }

    /// <summary>
    /// Click handler for the limited time offer button; it opens the sale offer popup and plays the
    /// select sound.
    /// </summary>
    private void OnLimitSaleButtonClick(GameObject obj)
    {
        this._uiManager.openPopUI(MRUIType.UISaleOffer, 0, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, this._uiManager.bgCamera);
    }

    /// <summary>
    /// Puts the bar back at x = (_uiOrderPre - 1) × width. Since _uiOrderPre stays 2, that is 1 ×
    /// width, the same spot MRStart uses for the default start types.
    /// </summary>
    public void ResetUIOrder()
    {
        this.gameObject.transform.localPosition = new Vector3(MRUILogo._width * (_uiOrderPre - 1), 0, 0);
    }

    /// <summary>
    /// Reparents the bar: true (the default) puts it under the UI camera found in MRStart, false
    /// under the anchor. Unity keeps the world position on reparenting, so the local position
    /// changes.
    /// </summary>
    public void ChangeParent(bool iscamera = true)
    {
        if (iscamera)
        {
            this.transform.parent = _camera.transform;
        }
        else
        {
            this.transform.parent = _anchor.transform;
        }

    }

    /// <summary>
    /// Refreshes the user info
    /// </summary>
    public void RefreshUserInfo()
    {
        // Must run before the labels are overwritten below, since it reads their old text as the
        // previous balances.
        this.ShowAddCoinAndGold();

        int level = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel;
        int exp = Singleton<MRData>.Instance.UserProfile.CharacterProfile.currentExperience;
        int fatigue = 0;
        if (Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID != MonsterInfoMgr.GetInstance().getInfoById(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START).Id)
        {
            fatigue = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigueLimit;
        }
        else
        {
            fatigue = Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.currentfatigue;
        }
        // Fraction of the current level's required experience, used as the horizontal texture
        // offset of the bar. For example, 30 of 120 gives 0.25.
        float NormalizedExperience = (float)exp / (float)GrowUpInfoMgr.GetInstance().GetExpByLevel(level);

        this._coinLabel.text = Singleton<MRData>.Instance.UserProfile.NormalCurrency.ToString();
        this._goldLabel.text = Singleton<MRData>.Instance.UserProfile.SpecialCurrency.ToString();

        if (_friendshipLabel != null)
        {
            _friendshipLabel.text = Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
        }
        if (_reliveLabel != null)
        {
            _reliveLabel.text = Singleton<MRData>.Instance.UserProfile.ReliveCurrency.ToString();
        }
        this._levelLabel.text = level.ToString();
        this._expMaterial.SetTextureOffset("_MainTex", new Vector2(NormalizedExperience, 0));

        // Adds the first component of each chapter's star vector over every chapter, so chapters
        // at 12 and 7 stars show 19. The cast truncates any fraction.
        int starSum = 0;
        foreach (ChapterInfo c in CampaignInfoMgr.GetInstance().Chapters.Values)
        {
            starSum += (int)Singleton<MRData>.Instance.UserProfile.GetStars(c).x;
        }
        _totalStarLabel.text = starSum.ToString();
    }

    /// <summary>
    /// Shows a floating change indicator for each balance that differs from its label. A gain shows
    /// only "+" and moves forward. A loss shows the signed amount, such as "-5" when the label
    /// reads 20 and the profile 15, and moves in reverse. An unchanged balance leaves its indicator
    /// untouched, and optional balances with no label count as unchanged.
    /// </summary>
    private void ShowAddCoinAndGold()
    {
        int coinDelta = Singleton<MRData>.Instance.UserProfile.NormalCurrency - int.Parse(this._coinLabel.text);
        int goldDelta = Singleton<MRData>.Instance.UserProfile.SpecialCurrency - int.Parse(this._goldLabel.text);
        int friendshipDelta = 0;
        if (_friendshipLabel != null)
        {
            friendshipDelta = Singleton<MRData>.Instance.UserProfile.FriendshipCurrency - int.Parse(_friendshipLabel.text);
        }
        int reliveDelta = 0;
        if (_reliveLabel != null)
        {
            reliveDelta = Singleton<MRData>.Instance.UserProfile.ReliveCurrency - int.Parse(_reliveLabel.text);
        }
        if (coinDelta != 0)
        {
            // A zero delta never reaches here, so the "<= 0" branch only formats negatives, whose
            // minus sign comes from the number itself.
            this._addCoinLabel.text = (coinDelta <= 0) ? "" + coinDelta : "+";
            this._addCoinTweenC.ResetToBeginning();
            this._addCoinTweenC.PlayForward();

            // The first Play call sets the tween direction so that ResetToBeginning rewinds to the
            // end that direction starts from; the second call starts it playing.
            if (coinDelta > 0)
            {
                this._addCoinTweenP.PlayForward();
                this._addCoinTweenP.ResetToBeginning();
                this._addCoinTweenP.PlayForward();
            }
            else
            {
                // Reverse playback starts from the tween's end position and runs back to its
                // start.
                this._addCoinTweenP.PlayReverse();
                this._addCoinTweenP.ResetToBeginning();
                this._addCoinTweenP.PlayReverse();
            }
        }

        if (goldDelta != 0)
        {
            this._addGoldLabel.text = (goldDelta <= 0) ? "" + goldDelta : "+";

            this._addGoldTweenC.ResetToBeginning();
            this._addGoldTweenC.PlayForward();

            if (goldDelta > 0)
            {
                this._addGoldTweenP.PlayForward();
                this._addGoldTweenP.ResetToBeginning();
                this._addGoldTweenP.PlayForward();
            }
            else
            {
                this._addGoldTweenP.PlayReverse();
                this._addGoldTweenP.ResetToBeginning();
                this._addGoldTweenP.PlayReverse();
            }
        }

        if (friendshipDelta != 0)
        {
            this._addFriendshipLabel.text = (friendshipDelta <= 0) ? "" + friendshipDelta : "+";
            this._addFriendshipTweenC.ResetToBeginning();
            this._addFriendshipTweenC.PlayForward();

            if (friendshipDelta > 0)
            {
                this._addFriendshipTweenP.PlayForward();
                this._addFriendshipTweenP.ResetToBeginning();
                this._addFriendshipTweenP.PlayForward();
            }
            else
            {
                this._addFriendshipTweenP.PlayReverse();
                this._addFriendshipTweenP.ResetToBeginning();
                this._addFriendshipTweenP.PlayReverse();
            }
        }

        if (reliveDelta != 0)
        {
            this._addReliveLabel.text = (reliveDelta <= 0) ? "" + reliveDelta : "+";
            this._addReliveTweenC.ResetToBeginning();
            this._addReliveTweenC.PlayForward();

            if (reliveDelta > 0)
            {
                this._addReliveTweenP.PlayForward();
                this._addReliveTweenP.ResetToBeginning();
                this._addReliveTweenP.PlayForward();
            }
            else
            {
                this._addReliveTweenP.PlayReverse();
                this._addReliveTweenP.ResetToBeginning();
                this._addReliveTweenP.PlayReverse();
            }
        }
    }

    /// <summary>
    /// The buy button handlers act only when pressCheck accepts the press, then open the matching
    /// shop popup and play the select sound.
    /// </summary>
    public void OnAddCoinBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            this._uiManager.openPopUI(MRUIType.UICoinShop, 0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, this._uiManager.bgCamera);
        }
    }

    public void OnAddGoldBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            this._uiManager.openPopUI(MRUIType.UICrystalShop, 0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, this._uiManager.bgCamera);
        }

    }

    public void OnAddTiresBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            this._uiManager.openPopUI(MRUIType.UITiresShop, 0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, this._uiManager.bgCamera);
        }
    }

    /// <summary>
    /// Captures the nickname now and runs the picture loader on the UI manager, so the coroutine's
    /// lifetime follows the manager rather than this bar.
    /// </summary>
    public void SetUserData()
    {
        _nickName = Singleton<MRData>.Instance.UserProfile.NickName;
        this._uiManager.StartCoroutine(LoadUserInfo());
    }

    private IEnumerator LoadUserInfo()
    {
        // Global.PlayerTexture caches the downloaded picture, so only the first successful call
        // downloads.
        if (Global.PlayerTexture == null)
        {
            // Shows the prefab picture while the download runs, replacing any earlier one.
            if (_oldTexture != null)
            {
                _picture.mainTexture = _oldTexture;
            }

            WWW www = new WWW(Singleton<MRData>.Instance.UserProfile.ProfileUrl);

            // Suspends until the WWW request finishes.
            yield return www;

            // On error only the message is logged. The default picture stays, the user info panel
            // is not updated and nothing is cached, so the next call tries again.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);              
            }
            else
            {
                if (_picture != null)
                {
                    _picture.mainTexture = www.texture;
                }

                ((MRUIUserInfo)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIUserInfo)]).SetStartUserInfo(_nickName, _picture.mainTexture);

                Global.PlayerTexture = www.texture;    
            }

            // Disposed on both outcomes, once any texture has been taken from it.
            www.Dispose();
        }
        else
        {
            // Cached path: uses the stored texture and updates the user info panel without a
            // request.
            _picture.mainTexture = Global.PlayerTexture;
            ((MRUIUserInfo)this._uiManager.UIs[Convert.ToInt32(MRUIType.UIUserInfo)]).SetStartUserInfo(_nickName, _picture.mainTexture);
            yield return null;
        }
    }
    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="pressed"></param>
    private void buttonLogIn(GameObject obj, bool pressed)
    {
        // Hides the settings popup before opening user info, and plays the title sound on the menu
        // camera rather than the background camera.
        if (pressCheck(obj, pressed))
        {
            _uiManager .hidePopUI(MRUIType.UISetting, 0, false);
            _uiManager.openPopUI(MRUIType.UIUserInfo, 0, true);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);     
        }
    }
}
