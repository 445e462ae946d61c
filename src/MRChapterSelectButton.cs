/*
 * Drives one chapter button on the stage-select screen. The constructor finds the button's objects
 * by chapter id. SetUIManager must run before MRStart, because MRStart reads the manager's camera;
 * MRStart then caches child widgets, wires press and click listeners and draws the button.
 * InitContents and ResetChapterInfo draw the locked or unlocked look from the user profile. A
 * chapter can be unlocked by a running star total (UnlockChapterByStar) or by paying through the
 * confirm dialog (UnlockChapterPress, then okConfirmClick). Both paths end in UnlockChapter, which
 * saves the change, redraws and plays the unlock effect.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// InitUtility, ActiveMove and LeaveMove are called here without being defined in this class, so
/// they come from MRButtonMoveUtility.
/// </summary>
public class MRChapterSelectButton : MRButtonMoveUtility,IMRButtonContent
{
    //屏蔽星星
    private const int StarNum = 3;

    /// <summary>
    /// The camera and device type let UnlockChapterPress turn the release point into world space
    /// for its hit test.
    /// </summary>
    private Camera _camera;
    private DeviceType _deviceType;

    private GameObject _levelButton;
    private GameObject _unlockButton;
    /// <summary>
    /// Holds the unlock price, built in MRStart from the chapter's UnlockCoin and UnlockCrystal.
    /// InitContents reads it to show the price, and the purchase path reads it to charge.
    /// </summary>
    private MRCurrency _curreny;

    /// <summary>
    /// The "LevelWindow" child: its sprite is tinted by lock state and its BoxCollider is switched
    /// by Enable/DisableSelectButton.
    /// </summary>
    private GameObject _buttonSelect;

    private UIManager _uiManager;
    private BoxCollider _collider;

    /// <summary>
    /// The stage UI given to MRStart, used to enter the chapter's levels and to refresh every
    /// button after an unlock.
    /// </summary>
    private MRUIStage _levelSelection;

    private GameObject[] _disableStars;

    private GameObject[] _enableStars;

    /// <summary>
    /// Overlay shown by Mask and hidden by DisMask.
    /// </summary>
    private GameObject _levelWindowMask;

    public Material NormalMaterial;
    public Material GrayMaterial;

    /// <summary>
    /// Particle systems played when an unlocked chapter is entered.
    /// </summary>
    private ParticleSystem[] _levelSelectEffect;

    /// <summary>
    /// Set by ButtonSelect, cleared by ButtonDisselect, and read by IsSelected and OnLeave.
    /// </summary>
    private bool _isSelect;
    private ChapterInfo _chapter;

    /// <summary>
    /// Unlock effect root, its particles and its label, all played together by ShowUnlockInfo.
    /// </summary>
    private GameObject _unlockObj;
    private ParticleSystem[] _unlockParticle;
    private GameObject _unlockLabel;


    /// <summary>
    /// Only looks up objects here; everything else waits for MRStart. For Id 2 the root searched
    /// for is "LevelWindow_new2", and the buy button is the "gui_Buy" inside that root's
    /// "gui_lock".
    /// </summary>
    public MRChapterSelectButton(ChapterInfo chapter, Transform parent)
    {
        _chapter = chapter;
        _levelButton = MRHelper.FindInChildren(parent.gameObject, "LevelWindow_new" + _chapter.Id.ToString());
        _unlockButton = MRHelper.FindInChildren(MRHelper.FindInChildren(_levelButton,"gui_lock", true),"gui_Buy", true);
        InitUtility(_levelButton, _chapter.Id);
    }

    public GameObject RootButton
    {
        get
        {
            return _levelButton;
        }
    }

    public int Id
    {
        get
        {
            return _chapter.Id;
        }
    }

    /// <summary>
    /// Assigning a new chapter does not rebuild _curreny or the cached objects; those keep what the
    /// constructor and MRStart found for the earlier chapter.
    /// </summary>
    public ChapterInfo Chapter
    {
        get
        {
            return _chapter;
        }
        set
        {
            _chapter = value;
        }
    }


    public bool IsSelected
    {
        get
        {
            return _isSelect;
        }
    }

    /// <summary>
    /// The ui argument is cast with "as", so anything other than an MRUIStage leaves
    /// _levelSelection null. HandlerButtonClick and UnlockChapter later call into it.
    /// </summary>
    public void MRStart(MRUIBase ui)
    {
        
        _camera = _uiManager.gameObject.GetComponentInChildren<Camera>();
        _deviceType = SystemInfo.deviceType;
        // The price carries the chapter's coin and crystal costs, with 0 as the third amount.
        _curreny = new MRCurrency(_chapter.UnlockCoin,_chapter.UnlockCrystal,0);
        _levelSelection = ui as MRUIStage;
        _levelWindowMask = MRHelper.FindInChildren(_levelButton, "LevelWindowDisable");


        //star signal
        _disableStars = new GameObject[StarNum];
        _enableStars = new GameObject[StarNum];
        for (int i = 0; i < 3; i++)
        {
            // Child names are built from the index, giving "gui_StarGrey00" to "gui_StarGrey02"
            // and "gui_StarGold00" to "gui_StarGold02"; both sets start hidden.
            _disableStars[i] = MRHelper.FindInChildren(_levelButton, "gui_StarGrey0"+i);
            _enableStars[i] = MRHelper.FindInChildren(_levelButton,"gui_StarGold0"+i);
            _disableStars[i].MRHideController();
            _enableStars[i].MRHideController();
        }
        
        _buttonSelect = MRHelper.FindInChildren(_levelButton,"LevelWindow");
        // Gives each chapter's window its own name, for example "gui_LevelWindow3" for chapter 3.
        _buttonSelect.name = "gui_LevelWindow" + _chapter.Id;
        _collider = _buttonSelect.GetComponent<BoxCollider>();
        _unlockObj = MRHelper.FindInChildren(_levelButton, "LevelUnlockEffect");

        // The particles and label are gathered only when the effect object exists; ShowUnlockInfo
        // uses them unchecked.
        if (_unlockObj!=null)
        {
            _unlockParticle = _unlockObj.GetComponentsInChildren<ParticleSystem>();
            _unlockLabel = MRHelper.FindInChildren(_unlockObj, "Label_unlocked");
        }
        // The unlock effect stays hidden until ShowUnlockInfo turns it on.
        _unlockObj.SetActive(false);
       
        _levelSelectEffect = MRHelper.FindInChildren(_levelButton, "LevelSelectEffect").GetComponentsInChildren<ParticleSystem>();

        // A click on the root goes to HandlerButtonClick; press and release go to HandlePanelPos,
        // which snaps the scrolling panel.
        UIEventListener.Get(_levelButton).onClick = HandlerButtonClick;
        UIEventListener.Get(_levelButton).onPress = HandlePanelPos;
        if (_unlockButton!=null)
        {
            // The buy button reacts to press changes, and UnlockChapterPress acts only on release.
            UIEventListener.Get(_unlockButton).onPress = UnlockChapterPress;    
        }
        

        // Draws the chapter's state, then removes the mask so the button starts unmasked.
        InitContents();
        DisMask();

    }

    /// <summary>
    /// Called at the end of UnlockChapter. It activates the effect, plays every particle system,
    /// and plays the label's color, scale and position tweens forward together.
    /// </summary>
    public void ShowUnlockInfo()
    {
        _unlockObj.SetActive(true);
        foreach (var item in _unlockParticle)
        {
            item.Play();
        }
       _unlockLabel.GetComponent<TweenColor>().PlayForward();
       _unlockLabel.GetComponent<TweenScale>().PlayForward();
       _unlockLabel.GetComponent<TweenPosition>().PlayForward();
    }
    
       /// <summary>
       /// Looks up every widget again on each call, then draws one of two layouts from the
       /// profile's lock state.
       /// </summary>
       public void InitContents()
        {
            
            var lock_ = MRHelper.FindInChildren(_levelButton, "gui_lock",true);
            var helpButton = MRHelper.FindInChildren(lock_, "Button_UnlockHelp");
            var new_ = MRHelper.FindInChildren(_levelButton, "Label_New",true);
            var title = MRHelper.FindInChildren(_levelButton, "Label_LevelName",true);
            var mode_ = MRHelper.FindInChildren(_levelButton, "Label_ModeNumber",true);
            var mode1_ = MRHelper.FindInChildren(_levelButton, "Label_ModeNumber1",true);
            var slash = MRHelper.FindInChildren(_levelButton,"gui_Slash",true);
            var barValue = MRHelper.FindInChildren(_levelButton,"gui_XpBar", true);
            var barBg = MRHelper.FindInChildren(_levelButton,"gui_XpBarBG", true);
            var barBoarder = MRHelper.FindInChildren(_levelButton,"gui_XpBarBoarder", true);

            UISprite uiBar = barValue.GetComponent<UISprite>();
       
            UILabel label_title = MRHelper.FindInChildren(_levelButton, "Label_Title",true).GetComponent<UILabel>();
            UILabel label_diff = MRHelper.FindInChildren(_levelButton, "Label_Difficulty",true).GetComponent<UILabel>();
            UILabel mode = mode_.GetComponent<UILabel>();
            UILabel mode1 = mode1_.GetComponent<UILabel>();

            var Coin = MRHelper.FindInChildren(lock_, "gui_Coin",true);
            var Buy = MRHelper.FindInChildren(lock_, "gui_Buy",true);
            var requiredStars = MRHelper.FindInChildren(lock_, "Label_Stars_Required",true);
            // Both icons start as Coin; when Coin exists they are replaced by the coin and crystal
            // icons under its "gui_BarBG".
            GameObject currencyIcon = Coin;
            GameObject currencyIcon1 = Coin;

            // Only InitContents wires the help button; ResetChapterInfo does not.
            if (helpButton!=null)
            {
                UIEventListener.Get(helpButton).onClick = HelpButtonClick;
            }
            

            if (Coin != null)
            {
                var number = MRHelper.FindInChildren(Coin, "Label_Number",true);
                UILabel uinumber = number.GetComponent<UILabel>();
                // Gold takes priority for the price text. With gold 0 and crystal 50 the label
                // reads "50"; if both are 0 the label keeps its current text.
                if (_curreny.gold != 0)
                {
                    uinumber.text = _curreny.gold.ToString();
                }
                else if (_curreny.crystal != 0)
                {
                    uinumber.text = _curreny.crystal.ToString();
                }


                var BarBg = MRHelper.FindInChildren(Coin, "gui_BarBG",true);
                currencyIcon = MRHelper.FindInChildren(BarBg, "gui_Coin",true);
                currencyIcon1 = MRHelper.FindInChildren(BarBg, "gui_Crystal",true);

            }


            //Chapter Lock
            if (MRData.Instance.UserProfile.IsChapterLocked(_chapter))
            {
                //If can unlock by coin
                if (MRData.Instance.UserProfile.IsChapterLocked(MRData.Instance.UserProfile.GetPreviousChapter(_chapter)))
                {
                    // The previous chapter is still locked, so the lock shows without a price or
                    // buy button.
                    lock_.MRShowController();
                    Coin.MRHideController();
                    Buy.MRHideController();
                }
                else
                {
                    // The previous chapter is open, so the price and buy button appear next to the
                    // lock.
                    lock_.MRShowController();
                    Coin.MRShowController();
                    Buy.MRShowController();
                    // The coin icon shows only when gold is above 0; otherwise the crystal icon
                    // shows, even if the crystal price is also 0.
                    if (_curreny.gold > 0)
                    {
                        currencyIcon1.MRHideController();
                        currencyIcon.MRShowController();
                    }
                    else
                    {
                        currencyIcon1.MRShowController();
                        currencyIcon.MRHideController();
                    }

                }

                //chapter3 and 4,currency unlock
                if (_chapter.Id == 5 || _chapter.Id == 6)
                {
                    // For ids 5 and 6 this runs after the branch above, so the price and buy
                    // button end up inactive whichever branch ran.
                    Buy.SetActive(false);
                    Coin.SetActive(false);
                }
                title.MRHideController();
                new_.MRHideController();
                mode_.MRHideController();
                mode1_.MRHideController();
                barValue.MRHideController();
                slash.MRHideController();
                barBg.MRHideController();
                barBoarder.MRHideController();
                // Locked look: the window sprite is tinted to 0.6 grey and both labels to 0.5
                // grey.
                _buttonSelect.GetComponent<UISprite>().color = new Color(0.6f,0.6f,0.6f,1f);
                label_title.color = new Color(0.5f, 0.5f, 0.5f);
                label_diff.color = new Color(0.5f, 0.5f, 0.5f);

                //如果达到解锁要求的星星数不够达到解锁的话显示星星
                if (requiredStars!=null)
                {
                    // With RequiredStar 12 the label reads "12 " followed by the localized
                    // unlock-star text.
                    requiredStars.GetComponent<UILabel>().text = _chapter.RequiredStar + " " + MRLanguage.Instance.GetText((int)UIType.UnlockStarInfo);
                }
                
            }
            //chapter unlock
            else
            {
                //Chapter new
                if (MRData.Instance.UserProfile.IsChapterNew(_chapter))
                {
                    new_.MRShowController();
                }
                else
                {
                    new_.MRHideController();
                }
                               
                // Unlocked look: the lock group is hidden and the progress widgets are shown.
                lock_.MRHideController();
                title.MRShowController();
                mode_.MRShowController();
                mode1_.MRShowController();
                barValue.MRShowController();
                slash.MRShowController();
                barBg.MRShowController();
                barBoarder.MRShowController();
                
                _buttonSelect.GetComponent<UISprite>().color = Color.white;

                // x is used as the earned stars and y as the total. For 6 of 9 the bar fills to
                // about 0.667 and the labels read "6" and "9"; a total of 0 gives a full bar
                // instead of dividing by zero.
                Vector2 ChapterStar = MRData.Instance.UserProfile.GetStars(_chapter);

                float curStar = ChapterStar.x;
                float totalStar = ChapterStar.y;
                float barSize = totalStar != 0 ? curStar / totalStar : 1.0f;
                uiBar.fillAmount = barSize;
                mode.text = curStar.ToString();
                mode1.text = totalStar.ToString();

                // When every star is earned, the count takes the total label's color; otherwise it
                // is set to yellow (255, 217, 50).
                if (ChapterStar.x == ChapterStar.y)
                {
                    mode.color = mode1.color;
                }
                else
                {
                    mode.color = new Color32(255, 217, 50, 255);
                }

                label_title.color = Color.white;
                label_diff.color = Color.white;
                _buttonSelect.GetComponent<UISprite>().color = Color.white;
            }
        }


       /// <summary>
       /// Opens the help popup through the UI manager.
       /// </summary>
       private void HelpButtonClick(GameObject obj)
       {
           _uiManager.openPopUI(MRUIType.UIHelp, 0f, true);
       }

       /// <summary>
       /// Redraws with the same rules as InitContents but leaves the help button's handler alone. A
       /// change to the drawing rules has to be made in both methods to keep them matching.
       /// </summary>
       public void ResetChapterInfo()
       {
           var lock_ = MRHelper.FindInChildren(_levelButton, "gui_lock",true);
           var new_ = MRHelper.FindInChildren(_levelButton, "Label_New",true);
           var title = MRHelper.FindInChildren(_levelButton, "Label_LevelName",true);
           var mode_ = MRHelper.FindInChildren(_levelButton, "Label_ModeNumber",true);
           var mode1_ = MRHelper.FindInChildren(_levelButton, "Label_ModeNumber1",true);
           var slash = MRHelper.FindInChildren(_levelButton, "gui_Slash",true);
           var barValue = MRHelper.FindInChildren(_levelButton, "gui_XpBar",true);
           var barBg = MRHelper.FindInChildren(_levelButton, "gui_XpBarBG",true);
           var barBoarder = MRHelper.FindInChildren(_levelButton, "gui_XpBarBoarder",true);

           UISprite uiBar = barValue.GetComponent<UISprite>();

           UILabel label_title = MRHelper.FindInChildren(_levelButton, "Label_Title",true).GetComponent<UILabel>();
           UILabel label_diff = MRHelper.FindInChildren(_levelButton, "Label_Difficulty",true).GetComponent<UILabel>();
           UILabel mode = mode_.GetComponent<UILabel>();
           UILabel mode1 = mode1_.GetComponent<UILabel>();

           var Coin = MRHelper.FindInChildren(lock_, "gui_Coin",true);
           var Buy = MRHelper.FindInChildren(lock_, "gui_Buy",true);
           var requiredStars = MRHelper.FindInChildren(lock_, "Label_Stars_Required",true);
           GameObject currencyIcon = Coin;
           GameObject currencyIcon1 = Coin;

           // Same price text as in InitContents: gold if it is non-zero, else crystal, else the
           // text is left unchanged.
           if (Coin != null)
           {
               var number = MRHelper.FindInChildren(Coin, "Label_Number",true);
               UILabel uinumber = number.GetComponent<UILabel>();
               if (_curreny.gold != 0)
               {
                   uinumber.text = _curreny.gold.ToString();
               }
               else if (_curreny.crystal != 0)
               {
                   uinumber.text = _curreny.crystal.ToString();
               }


               var BarBg = MRHelper.FindInChildren(Coin, "gui_BarBG",true);
               currencyIcon = MRHelper.FindInChildren(BarBg, "gui_Coin",true);
               currencyIcon1 = MRHelper.FindInChildren(BarBg, "gui_Crystal",true);

           }


           //Chapter Lock
           if (MRData.Instance.UserProfile.IsChapterLocked(_chapter))
           {
               //If can unlock by coin
               if (MRData.Instance.UserProfile.IsChapterLocked(MRData.Instance.UserProfile.GetPreviousChapter(_chapter)))
               {
                   lock_.MRShowController();
                   Coin.MRHideController();
                   Buy.MRHideController();
               }
               else
               {
                   lock_.MRShowController();
                   Coin.MRShowController();
                   Buy.MRShowController();
                   if (_curreny.gold > 0)
                   {
                       currencyIcon1.MRHideController();
                       currencyIcon.MRShowController();
                   }
                   else
                   {
                       currencyIcon1.MRShowController();
                       currencyIcon.MRHideController();
                   }

               }

               //chapter3 and 4,currency unlock
               if (_chapter.Id == 5 || _chapter.Id == 6)
               {
                   Buy.SetActive(false);
                   Coin.SetActive(false);
               }
               title.MRHideController();
               new_.MRHideController();
               mode_.MRHideController();
               mode1_.MRHideController();
               barValue.MRHideController();
               slash.MRHideController();
               barBg.MRHideController();
               barBoarder.MRHideController();
               _buttonSelect.GetComponent<UISprite>().color = new Color(0.6f,0.6f,0.6f,1f);
               label_title.color = new Color(0.5f,0.5f, 0.5f);
               label_diff.color = new Color(0.5f, 0.5f, 0.5f);
               //如果达到解锁要求的星星数不够达到解锁的话显示星星
               if (requiredStars!=null)
               {
                   requiredStars.GetComponent<UILabel>().text = _chapter.RequiredStar + " " + MRLanguage.Instance.GetText((int)UIType.UnlockStarInfo);
               }

           }
           //chapter unlock
           else
           {
               //Chapter new
               if (MRData.Instance.UserProfile.IsChapterNew(_chapter))
               {
                   new_.MRShowController();
               }
               else
               {
                   new_.MRHideController();
               }



               lock_.MRHideController();
               title.MRShowController();
               mode_.MRShowController();
               mode1_.MRShowController();
               barValue.MRShowController();
               slash.MRShowController();
               barBg.MRShowController();
               barBoarder.MRShowController();
               _buttonSelect.GetComponent<UISprite>().color = Color.white;

               // Same bar rule as InitContents: earned over total, or a full bar when the total is
               // 0.
               Vector2 ChapterStar = MRData.Instance.UserProfile.GetStars(_chapter);

               float curStar = ChapterStar.x;
               float totalStar = ChapterStar.y;
               float barSize = totalStar != 0 ? curStar / totalStar : 1.0f;
               uiBar.fillAmount = barSize;
               mode.text = curStar.ToString();
               mode1.text = totalStar.ToString();

               if (ChapterStar.x == ChapterStar.y)
               {
                   mode.color = mode1.color;
               }
               else
               {
                   mode.color = new Color32(255, 217, 50, 255);    
               }




               label_title.color = Color.white;
               label_diff.color = Color.white;
               _buttonSelect.GetComponent<UISprite>().color = Color.white;
           }
       }


       /// <summary>
       /// Works as a running total. The caller passes stars counted so far, this adds the previous
       /// chapter's earned stars and returns the sum, so passing each result into the next call
       /// keeps a cumulative count. Example: preStars 10 plus 5 earned gives 15; with RequiredStar
       /// 15 and the chapter still locked, it unlocks. A null preChapter, or RequiredStar 0, never
       /// unlocks, and a null preChapter returns preStars unchanged.
       /// </summary>
       public int UnlockChapterByStar(ChapterInfo preChapter,int preStars)
        {
            if (preChapter != null)
            {
                preStars += (int)MRData.Instance.UserProfile.GetStars(preChapter).x;
            }
            if ((preChapter != null) && _chapter.RequiredStar != 0 && (preStars >= _chapter.RequiredStar))
            {
                if (MRData.Instance.UserProfile.IsChapterLocked(_chapter))
                {
                    UnlockChapter();
                }
            }
         
            return preStars;
        }


       /// <summary>
       /// Acts only when the press is released over the buy button. The pointer comes from the
       /// first touch on handheld devices and from the mouse on desktop; any other device type
       /// leaves the point at zero.
       /// </summary>
       private void UnlockChapterPress(GameObject obj, bool pressed)
       {
           if (!pressed)
           {
               Vector3 WorldPos = Vector3.zero;
               if (_deviceType == DeviceType.Handheld)
               {
                   WorldPos = _camera.ScreenToWorldPoint((Vector3)Input.touches[0].position);
               }
               else if (_deviceType == DeviceType.Desktop)
               {
                   WorldPos = _camera.ScreenToWorldPoint((Vector3)Input.mousePosition);

               }
               // Moves the point to the collider's centre depth, so the bounds test only decides
               // whether x and y fall inside.
               WorldPos = new Vector3(WorldPos.x, WorldPos.y, obj.GetComponent<Collider>().bounds.center.z);

               if (obj.GetComponent<Collider>().bounds.Contains(WorldPos))
               {
                   
                   // Only the crystal price is compared with the player's special currency here;
                   // the coin balance is not checked on this path.
                   if (MRData.Instance.UserProfile.SpecialCurrency < _curreny.crystal)
                   {
                       
                       MRUIBuyCoin buycoinUI = (MRUIBuyCoin)_uiManager.UIs[Convert.ToInt32(MRUIType.UIBuyCoin)];
                       // Removing each handler before adding it keeps a single subscription,
                       // however often this path runs.
                       UIEventListener.Get(buycoinUI.CancleBtn).onPress -= buycoinUI.OnHideAllUI;
                       UIEventListener.Get(buycoinUI.CancleBtn).onPress += buycoinUI.OnHideAllUI;

                       MRUIConfirmDialog _confirmUI = (MRUIConfirmDialog)_uiManager.UIs[Convert.ToInt32(MRUIType.UIConfirm)];
                       UIEventListener.Get(_confirmUI._okButton).onPress -= onConfirmPress;
                       // The dialog's OK button will now run okConfirmClick on release.
                       UIEventListener.Get(_confirmUI._okButton).onPress += onConfirmPress;

                       // Hides all UI at once, then opens the crystal shop after a 0.1 delay.
                       _uiManager.HideAllUI(0f, MRUIType.None);
                       _uiManager.openPopUI(MRUIType.UICrystalShop, 0.1f, false);
                   }
                   else
                   {
                       MRUIConfirmDialog _confirmUI = (MRUIConfirmDialog)_uiManager.UIs[Convert.ToInt32(MRUIType.UIConfirm)];
                       _confirmUI._coinIcon.SetActive(false);
                       _confirmUI._crystalIcon.SetActive(true);
                       _confirmUI._upgradeText.text = _curreny.crystal.ToString();
                       // Clearing onPress drops an onConfirmPress added earlier by the shop path.
                       // Assigning onClick replaces any earlier handler, so OK charges this
                       // chapter and then runs OnEndButton, which is added after it.
                       UIEventListener.Get(_confirmUI._okButton).onPress = null;
                       UIEventListener.Get(_confirmUI._okButton).onClick = okConfirmClick;

                       UIEventListener.Get(_confirmUI._okButton).onClick -= _confirmUI.OnEndButton;
                       UIEventListener.Get(_confirmUI._okButton).onClick += _confirmUI.OnEndButton;

                       UIEventListener.Get(_confirmUI._cancelButton).onClick -= _confirmUI.OnEndButton;
                       UIEventListener.Get(_confirmUI._cancelButton).onClick += _confirmUI.OnEndButton;

                       _uiManager.openTopUI(MRUIType.UIConfirm, 0f, true);
                   }
                   // The select sound plays on both paths, but only when the release lands inside
                   // the button.
                   MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select_Scale, _uiManager.menuCamera);
               }
           }
       }



       /// <summary>
       /// Charges coins first. Because of &amp;&amp;, crystals are only charged if the coin charge
       /// returned true, and the chapter unlocks only if both returned true. The crystal charge
       /// gets an event string joined from EventName.unlock, EventName.chapter, ":" and the chapter
       /// id; the coin charge gets an empty string.
       /// </summary>
       void okConfirmClick(GameObject obj)
       {


           if (MRData.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Coin, _curreny.gold, string.Empty) &&
               MRData.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Crystal, _curreny.crystal, string.Concat(new object[] { EventName.unlock, EventName.chapter, ":", _chapter.Id })))
           {

               UnlockChapter();
           }
       }

       void UnlockChapter()
       {
           // Reads index 1 of Levels, so the chapter needs at least two levels here.
           LevelInfo _level = _chapter.Levels[1];

           // Clears the level's requirement, redraws this button, flags the level profile as
           // unlocked by currency and saves it, refreshes the whole stage screen, and finally
           // plays the unlock effect.
           _level.Requirement = "none";
           InitContents();
           MRLevelProfile _perLevelProfile = MRData.Instance.UserProfile.GetLevelProfile(_level);
           _perLevelProfile.isCurrencyUnlock = true;
           MRData.Instance.UserProfile.saveSingleLevelProfilesToStorage(_perLevelProfile);
           _levelSelection.InitAllContent();
           ShowUnlockInfo();
       }

       /// <summary>
       /// Adapts the press event to okConfirmClick, acting on release only.
       /// </summary>
       private void onConfirmPress(GameObject obj, bool pressed)
       {
           if (!pressed)
           {
               okConfirmClick(obj);
           } 
           
       }

        /// <summary>
        /// A non-zero LockedLevel shows the tip but does not return, so an unlocked chapter with
        /// locked levels shows the tip and is still entered. A locked chapter stops at the check
        /// that follows.
        /// </summary>
        public void HandlerButtonClick(GameObject obj)
        {
            //Chapter lock
            if (_chapter.LockedLevel != 0)
            {
                _uiManager.openTopUI(MRUIType.UITip, 0f, true);
                string text = MRLanguage.Instance.GetText((int)UIType.UnlockLevelInfo);
                MRUITipPanel uiTip = (MRUITipPanel) _uiManager.getUIByType(MRUIType.UITip);
                uiTip.ShowTip(text, false, null);
            }

          if (MRData.Instance.UserProfile.IsChapterLocked(_chapter))
            {
                return;
            }

            if (obj == _levelButton)
            {
                // Enters the chapter's levels, moves the common menu, turns the collider back on,
                // plays the select sound and starts every select effect.
                _levelSelection.EnterLevels(this);
                _levelSelection._uiCommonMenu.ChangeParent(true);
                EnableSelectButton();
                MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.menuCamera);
                foreach (var item in _levelSelectEffect)
                {
                    item.Play();
                }
            }

        }

        /// <summary>
        /// On release, snaps the parent panel when its local x lies strictly between -533 and 5,
        /// rounding to the nearest step of 269 from -533. For x = -300, (533 - 300) / 269 is about
        /// 0.87, which rounds to 1 and gives a target of -264; for x = -100 it rounds to 2, giving
        /// 5. Outside that range the panel is left where it is.
        /// </summary>
        private void HandlePanelPos(GameObject obj, bool pressed)
        {
            if (!pressed)
            {
                Vector3 interval = _levelButton.transform.parent.localPosition;
                Vector3 newPos = Vector3.zero;
                if (interval.x > -533f && interval.x < 5f)
                {
                    float newOffSet = 269f;
                    int ChapterNum = Mathf.RoundToInt((533f + interval.x)/newOffSet);
                    newPos = new Vector3(-533f + ChapterNum*newOffSet, interval.y, interval.z);
                    SpringPanel.Begin(_levelButton.transform.parent.gameObject, newPos, 8f);
                }



            }
        }

        /// <summary>
        /// Does nothing when MRStart found no BoxCollider.
        /// </summary>
        public void DisableSelectButton()
        {
            if (_collider != null)
            {
                _collider.enabled = false;
            }

        }

        public void EnableSelectButton()
        {
            if (_collider!=null)
            {
                _collider.enabled = true;
            }
        }

        public void ButtonSelect()
        {
            _isSelect = true;
            DisMask();
        }

        /// <summary>
        /// Deselecting also shows the mask; selecting hides it.
        /// </summary>
        public void ButtonDisselect()
        {
            _isSelect = false;
            Mask();
        }

        public void DisMask()
        {
            _levelWindowMask.MRHideController();
        }

        public void Mask()
        {
            _levelWindowMask.MRShowController();
        }
     

       
        public void SetUIManager(UIManager uiManager)
        {
            _uiManager = uiManager;
        }

        /// <summary>
        /// Removes the mask, then starts the move from the base class.
        /// </summary>
        public void OnActive()
        {
            DisMask();
            ActiveMove();
        }

        /// <summary>
        /// The deselect shows the mask, and the DisMask that follows hides it again, so the button
        /// always ends unmasked after LeaveMove starts.
        /// </summary>
        public void OnLeave(int delay)
        {
            if (_isSelect)
            {
                ButtonDisselect();
            }
            LeaveMove(delay);
            DisMask();
        }

        public void Shake(float offset)
        {
        }

        #region IMRButtonContent implementation

        public void MRStart(IMRUIProcessor processor)
        {
        }

        #endregion
    }
