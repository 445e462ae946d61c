/*
 * Plays a timed showcase for a monster the player has just bought. It loads the selected monster's
 * model into a separate scene that its own camera renders, and a tween walks the model between two
 * marker positions. Its animation changes on a schedule while particles, sliding name and
 * description labels and victory music play. MREnter starts the effect, and MRUpdate counts
 * _effectTime down from EffectTime, switches animator phases at fixed fractions of it and fires
 * one screen flash near the end. At zero it tears the scene down and hands control to the
 * monster-buy UI. MRStart must run first, because it finds or creates every object the effect
 * touches.
 */
using UnityEngine;
using CALVINEX;

public class MRUIPurchasedMonster : MRUITopBase 
{
    Camera _purchaseMonsterCamera;
    GameObject _purchaseMonsterScene;
    GameObject _monsterPosition;

    GameObject _purchasedMonster;
    ParticleSystem[] _purchasedMonsterParticles;

    Animator _animator;
    /// <summary>
    /// Local start and end points of the monster's walk, read from the MonPos_00 and MonPos_01
    /// markers in MRStart.
    /// </summary>
    Vector3 _pos_00 = Vector3.zero;
    Vector3 _pos_01 = Vector3.zero;

    UILabel _monsterName;
    TweenPosition _nameTween;
    UILabel _monsterDiscription;
    TweenPosition _discTween;

    TweenPosition _moveTween;
    /// <summary>
    /// Last animator phase applied; MRUpdate compares against it so each phase switch happens once
    /// instead of on every frame.
    /// </summary>
    MRRunnerState _state;

    /// <summary>
    /// Total effect length in seconds; DashTime and RunTime are fractions of it, so with 3 s the
    /// dash phase starts when 2.1 s remain and the run phase when 0.6 s remain.
    /// </summary>
    float EffectTime = 3f;
    float DashTime = 0.7f;
    float RunTime = 0.2f;

    /// <summary>
    /// Seconds left in the running effect; MRUpdate does nothing while this is zero or below.
    /// </summary>
    float _effectTime;
    float _flashTime =0.33f;
    float _flashValue =1f;
    float _delay = 0.1f;
    /// <summary>
    /// Set once the flash has fired, so there is one flash per effect run.
    /// </summary>
    bool _isFlash= false;

    GameObject _fadeObj;
    MRFadeInOut _fadeInOut;

    public override void MRStart()
    {
        // The effect camera sits under the UI manager's background camera and is enabled only
        // while the effect plays.
        _purchaseMonsterCamera = MRHelper.FindInChildren(_uiManager.bgCamera, "PurchaseMonsterCamera", false).GetComponent<Camera>();
        _purchaseMonsterScene = MRSceneObj.Instance.Find("SCENE_PurchaseMonster");
        _purchasedMonsterParticles= MRHelper.FindInChildren(_purchaseMonsterScene, "PFX_PurchaseMonster", false).GetComponentsInChildren<ParticleSystem>();
        
        _pos_00 =MRHelper.FindInChildren(_purchaseMonsterScene, "MonPos_00", false).transform.localPosition;
        _pos_01 =MRHelper.FindInChildren(_purchaseMonsterScene, "MonPos_01", false).transform.localPosition;

        _monsterPosition = MRHelper.FindInChildren(_purchaseMonsterScene, "PurchaseMonsterPosition", false);
        // The mover object is created on first use and found again on later starts, so it keeps a
        // single TweenPosition.
        if (_monsterPosition == null)
        {
            _monsterPosition = new GameObject("PurchaseMonsterPosition");
            _monsterPosition.transform.parent = _purchaseMonsterScene.transform;
            _monsterPosition.transform.localPosition = Vector3.zero;
            _monsterPosition.transform.localScale = Vector3.one;
            _monsterPosition.transform.localEulerAngles = new Vector3(0, -135, 0);
            _monsterPosition.layer = _purchaseMonsterScene.layer;

            _moveTween = _monsterPosition.AddComponent<TweenPosition>();
            // Keys reshape the tween's progress: 20% of the duration maps to 25% of the path and
            // 80% maps to 50%, so over 3 s the monster is a quarter of the way along at 0.6 s and
            // halfway at 2.4 s.
            _moveTween.animationCurve.AddKey(0.2f, 0.25f);
            _moveTween.animationCurve.AddKey(0.8f, 0.5f);
        }
        else
        {
            _moveTween = _monsterPosition.GetComponent<TweenPosition>();
        }

        // Set again here so that a mover found in the scene also ends up on the scene's layer.
        _monsterPosition.layer = _purchaseMonsterScene.layer;
        _moveTween.duration = EffectTime;
        // With ignoreTimeScale false, the move and label tweens follow Time.timeScale, as MRUpdate
        // does when it counts down with Time.deltaTime.
        _moveTween.ignoreTimeScale = false;
        _moveTween.from = _pos_00;    
        _moveTween.to = _pos_01;

        _monsterName = MRHelper.FindInChildren(this.gameObject, "MonsterName", true).GetComponent<UILabel>();
        _nameTween = _monsterName.gameObject.GetComponent<TweenPosition>();
        _nameTween.ignoreTimeScale = false;
        _monsterDiscription = MRHelper.FindInChildren(this.gameObject, "MonsterDiscription", true).GetComponent<UILabel>();
        _discTween = _monsterDiscription.gameObject.GetComponent<TweenPosition>();
        _discTween.ignoreTimeScale = false;

        _fadeInOut = MRFadeInOut.Instance;
        
        base.MRStart();
    }
    
    public void PurChasedMonsterEffect()
    {
        // Restarting the countdown is what starts MRUpdate's timeline, and clearing _isFlash lets
        // the flash fire again on this run.
        _effectTime = EffectTime;
        _isFlash = false;
        _purchaseMonsterCamera.enabled = true;
        foreach (ParticleSystem particle in _purchasedMonsterParticles)
        {
            // Particles are re-enabled and replayed only where needed, so a call while they are
            // still playing does not restart them.
            if (!particle.enableEmission)
                particle.enableEmission = true;
            if (!particle.isPlaying)
                particle.Play(false);
        }

       // The monster id is the selection index offset by MONSTER_INDEX_START, and both the static
       // info and the player's profile are looked up with it.
       MonsterInfo info = MonsterInfoMgr.GetInstance().getInfoById(Global.inSelectionMonster + Global.MONSTER_INDEX_START);
       MRMonsterProfile monsterFile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START);
       _monsterName.text = info.Name;
       _nameTween.ResetToBeginning();
       _nameTween.PlayForward();
       _monsterDiscription.text = info.Purchased;
       _discTween.ResetToBeginning();
       _discTween.PlayForward();

       string path=null;
      
       // The profile's chosen model index is used only while it lies inside ModelList; with no
       // profile, or with index 2 on a two-entry list, the default Model path is used instead.
       if(monsterFile!=null && info.ModelList.Length>monsterFile.MonsterModel)
       {
           path = info.ModelList[monsterFile.MonsterModel];
       }
       else
       {
          path = info.Model;
       }

       GameObject monster = MRAssetManager.Instance.Load(path) as GameObject;
       if (monster == null)
       {
           monster = MRAssetManager.Instance.Load(path) as GameObject;
       }
       _purchasedMonster = Instantiate(monster) as GameObject;
       _purchasedMonster.layer = _purchaseMonsterScene.layer;
       // SetPrefabLayer changes only descendants, so the root's layer is set on the line before.
       SetPrefabLayer(_purchasedMonster.transform);
       _purchasedMonster.transform.parent = _monsterPosition.transform;
       _purchasedMonster.transform.localPosition = Vector3.zero;
       _purchasedMonster.transform.localScale  = Vector3.one;
       _purchasedMonster.transform.localRotation = Quaternion.identity;
       
       // The mover jumps back to the start marker before the tween restarts, so the first frame
       // does not show the end position from the previous run.
       _monsterPosition.transform.localPosition = _pos_00;

       _moveTween.ResetToBeginning();
       _moveTween.PlayForward();

       _animator = _purchasedMonster.GetComponentInChildren<Animator>();   
       // Setting the run bool here and matching _state to it means MRUpdate leaves the run branch
       // alone until after the dash phase.
       _state = MRRunnerState.RS_Running;
       _animator.SetBool(_state.ToString(), true);
        
        MRAudioManager.Instance.playSound(SoundType.Music_lvl_victory, _uiManager.bgCamera);

    }

    void EndpurchasedMonsterEffect()
    {
        // Teardown runs in this order: camera off, spawned model destroyed, this top UI hidden,
        // then LockBreakEffect on the monster-buy UI, which is fetched from the UI array by
        // converting its enum value to an index.
        _purchaseMonsterCamera.enabled = false;
        Destroy(_purchasedMonster);
        _uiManager.hideTopUI(MRUIType.UIMonsterPurchased, 0f, false);

        MRUIMonsterBuy _uiMB = (MRUIMonsterBuy)_uiManager.UIs[System.Convert.ToInt32(MRUIType.UIMonsterBuy)];
        _uiMB.LockBreakEffect();
    
    }

    /// <summary>
    /// Depth-first walk that puts every descendant on the effect scene's layer; a transform with no
    /// children ends the recursion.
    /// </summary>
    void SetPrefabLayer(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            trans.GetChild(i).gameObject.layer = _purchaseMonsterScene.layer;
            SetPrefabLayer(trans.GetChild(i));
        }
    }

    void CancelButtonClick(GameObject go)
    {
        _uiManager.hidePopUI(MRUIType.UIConfirm, 0.5f, false);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
    }

    public void OnEndButton(GameObject obj)
    {
        // Closes the confirm dialog as a top UI, then hides every pop UI, passing MRUIType.None to
        // hideAllPopUI.
        _uiManager.hideTopUI(MRUIType.UIConfirm, 0.5f, true);
        _uiManager.hideAllPopUI(0f, MRUIType.None);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
    }

    public override void MREnter()
    {
        base.MREnter();
        PurChasedMonsterEffect();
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

        // Timeline for EffectTime 3: from 3.0 to 2.1 s left no branch applies because _state is
        // already running. At 2.0 s the dash branch matches (0.6 < 2.0 <= 2.1) and slows the
        // animator to 0.1. At 0.5 s the run branch restores speed 1, at 0.33 s the flash fires,
        // and at 0 or below the effect ends.
        if (_effectTime > 0f)
        {
            _effectTime -= Time.deltaTime;

            // The flash check runs before the end check, so a frame that jumps straight past zero
            // still fires the flash before teardown.
            if (_effectTime<= _flashTime && !_isFlash)
            {
                FlashEffect();
            }
  
            if (_effectTime <= 0)
            {
                EndpurchasedMonsterEffect();
            }
            else if (_effectTime > 0 && _effectTime <= RunTime * EffectTime && _state != MRRunnerState.RS_Running)
            {
                // Only the animator speed goes back to 1 here; the bools set by the dash branch
                // are left unchanged.
                _state = MRRunnerState.RS_Running;
                _animator.speed = 1;
            }
          
            else if (_effectTime > RunTime * EffectTime && _effectTime <= DashTime * EffectTime && _state != MRRunnerState.RS_Dash3)
            {
                _state = MRRunnerState.RS_Dash3;
                _animator.speed = 0.1f;
                _animator.SetBool(MRRunnerState.RS_Running.ToString(), false);
                _animator.SetBool(MRRunnerState.RS_Dash3.ToString(), true);
            }
        }
    }

    /// <summary>
    /// Marks the flash as done for this run and starts the shared MRFadeInOut flash with this UI's
    /// duration, value and delay settings.
    /// </summary>
    void FlashEffect()
    {
        _isFlash = true;
        _fadeInOut.Flash(_flashTime, _flashValue, 0f, _delay);
    }
}
