/*
 * Builds one model per monster-info entry under the MonsterTrans slots, then slides its own
 * transform along x to bring the chosen slot into view. Init runs once, from OnEnable before
 * Start, and OnEnable then jumps to the saved selection through Reset. Each frame, Update advances
 * the curve-driven slide, turns the first _monsternum slots toward the background camera, and
 * picks animator states from each owned monster's profile. MoveSelf drags with soft limits while
 * the slide waits. RefreshMonsterPoisition starts a slide toward Global.inSelectionMonster, and on
 * arrival OnRotateComplete notifies the selection and buy UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALVINEX;
public class MRMonsterShow : MonoBehaviour
{
    /// <summary>
    /// 所有跟换模型寻找的节点
    /// </summary>
    public List<Transform> MonsterTrans;
    /// <summary>
    /// 选择的时候出现的特效
    /// </summary>
    GameObject[] SelectedEffect;
    /// <summary>
    /// 选择的时候出现的材质球数组
    /// </summary>
    private Material[] SelectedMaterial;
    /// <summary>
    /// 选择的时候出现的特效材质球
    /// </summary>
    public Material SelectedMat;
    /// <summary>
    /// 选择的时候出现的特效 流动材质球
    /// </summary>
    public Material FlowMat;

    /// <summary>
    /// Update turns the first _monsternum MonsterTrans slots toward the camera, so the list must
    /// hold at least this many entries.
    /// </summary>
    public int _monsternum = 8;

    /// <summary>
    /// 保存所有模型的对象
    /// </summary>
    Dictionary<int, GameObject> MonsterModel;

    /// <summary>
    /// 当前使用的monster
    /// </summary>
    int curmonster;

    /// <summary>
    /// 自身的当前朝向
    /// </summary>
    float curangle = 0;

    /// <summary>
    /// 自身的目标朝向
    /// </summary>
    float targetangle = 0;

    /// <summary>
    /// monster之间的偏移角度
    /// </summary>
    float delatangle = 0;

    /// <summary>
    /// 目标位置
    /// </summary>
    Transform TarfgetTans;

    /// <summary>
    /// Taken from the background camera object in Init; OnRotateComplete tells it which monster is
    /// selected when a slide ends.
    /// </summary>
    MRMonsterSelection monsterSelection;

    /// <summary>
    /// Set by SetUIMonsterBuy or, if still null, fetched from UIManager in OnRotateComplete.
    /// </summary>
    MRUIMonsterBuy monsterBuy;

    /// <summary>
    /// Guards Init so the models are created once, even though both OnEnable and Start call it.
    /// </summary>
    bool isinit = false;

    GameObject cameraGO;

    /// <summary>
    /// These particles play while idle. MoveSelf stops them during a drag, and OnRotateComplete
    /// starts them again.
    /// </summary>
    ParticleSystem[] MonsterTransfer;

    public iTween.EaseType easyType = iTween.EaseType.easeInOutBack;

    /// <summary>
    /// 机械转轮的动画表
    /// </summary>
    Dictionary<string, string> _modelAnimation = new Dictionary<string, string>();

    /// <summary>
    /// 这一帧是否旋转
    /// </summary>
    private bool _isholdon;

    public float _rotateTime = 3;
    /// <summary>
    /// The left soft limit of a drag is x = -(1 + _range), which is -6 with the default 5; the
    /// right limit is fixed at 2.5.
    /// </summary>
    public float _range = 5;
    /// <summary>
    /// Raw drag position. Past either limit, MoveSelf keeps adding to it while the visible x is
    /// compressed through Atan.
    /// </summary>
    private Vector3 _monsterShowPos = Vector3.zero;

    /// <summary>
    /// Maps _animationTime to the fraction of the way from curangle to targetangle in UpdatePos.
    /// </summary>
    public AnimationCurve _monsterMoveCurve = AnimationCurve.Linear(0, 0, 1, 1);
    //动画是否完成
    private bool _iscomplete;
    /// <summary>
    /// Curve input that grows by deltaTime * _animationSpeed, so with speed 3 it reaches 1 after
    /// about a third of a second.
    /// </summary>
    private float _animationTime;
    public float _animationSpeed = 3;

    /// <summary>
    /// Stored by InitLockEffect; UpdateMonsterState does nothing until it is set.
    /// </summary>
    private MRCharacterProfile _characterProfile;

    ///< summary>
    /// Initialize
    ///</ summary >
    private void Init()
    {
        // Unity runs OnEnable before Start, so the call from Start normally returns here.
        if (isinit)
            return;

        easyType = iTween.EaseType.easeInOutBack;

        // The background camera serves as the LookAt target for every slot and also holds the
        // MRMonsterSelection component.
        TarfgetTans = GameObject.Find("backgroundCamera").transform;

        monsterSelection = TarfgetTans.GetComponent<MRMonsterSelection>();

        MonsterTransfer = GameObject.Find ("GO_PFX_MonsterTransfer").GetComponentsInChildren<ParticleSystem>();
        // Holds one highlight per slot; MonsterInit fills it using the same index as the models.
        SelectedEffect = new GameObject[MonsterTrans.Count];

        foreach (var s in MonsterTransfer)
        {
            s.Play();
        }

        MonsterInit();

        isinit = true;

        // Records the starting position as the drag origin for MoveSelf.
        _monsterShowPos = this.transform.position;
    }

    /// <summary>
    /// Initialize
    /// </summary>
    private void MonsterInit()
    {
        MonsterModel = new Dictionary<int, GameObject>();
        removeModel = new Dictionary<int, GameObject>();

        // Models are keyed by the enumeration order of Infos, so the i-th info goes into
        // MonsterTrans[i]; other methods read key i as monster id i + Global.MONSTER_INDEX_START.
        int i = 0;
        foreach (var a in MonsterInfoMgr.GetInstance().Infos)
        {
            GameObject modle = Singleton<MRAssetManager>.Instance.Load(a.Value.Model) as GameObject;
            // If the first load returns null, the load is tried once more before instantiating.
            if (modle == null)
                modle = Singleton<MRAssetManager>.Instance.Load(a.Value.Model) as GameObject;
            modle = GameObject.Instantiate(modle) as GameObject;

            modle.transform.parent = MonsterTrans[i];

            // Skill_MagicMask is the selection highlight that ChangeSelectedEffect toggles.
            SelectedEffect[i] = MRHelper.FindInChildren(modle, "Skill_MagicMask", true);

            int count = SelectedEffect[i].GetComponent<Renderer>().materials.Length;

            SelectedEffect[i].SetActive(true);

            // For the monster with id Global.MONSTER_INDEX_START + 3, slot 0 gets FlowMat and the
            // other slots get SelectedMat; a three-material renderer becomes [FlowMat,
            // SelectedMat, SelectedMat].
            Material[] allMat = new Material[count];

            for (int j = 0; j < count; j++)
            {
                if (j == 0 && a.Value.Id == Global.MONSTER_INDEX_START+3)
                {
                    allMat[j] = FlowMat;
                }
                else
                {
                    allMat[j] = SelectedMat;
                }
            }

            for (int j = 0; j < count; j++)
            {
                SelectedEffect[i].GetComponent<Renderer>().materials = allMat;
            }

            // The highlight stays hidden until ChangeSelectedEffect shows the selected one.
            SelectedEffect[i].SetActive(false);

            if(MRHelper.FindInChildren(modle, "Camera", false) != null)
            {
                MRHelper.FindInChildren(modle, "Camera", false).SetActive(false);
            }

            modle.transform.localPosition = Vector3.zero;
            modle.transform.localRotation = Quaternion.identity;
            // Half scale; the collider below sits on this same scaled root.
            modle.transform.localScale = Vector3.one * 0.5f;

            // The collider spans local y 0 to 2 above the model origin, which gives the instance a
            // physics shape to hit; GetMonsterIndex maps such an instance back to its slot.
            BoxCollider box = modle.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(1, 2, 1);

			// Applies the Monster layer to the whole instantiated hierarchy.
			NGUITools.SetLayer(modle, LayerMask.NameToLayer("Monster"));

            GameObject warningTip = MRHelper.FindInChildren(modle,"WarningTip", false);
            if(warningTip !=null)
            {
                MRHelper.MRHideController(warningTip);
            }
            MonsterModel.Add(i, modle);
            i++;
        }

        // Spacing in x between neighbouring slots. Slot n is reached at x = 2.5 - 1.25 * n, so
        // slot 0 is at 2.5 and slot 4 is at -2.5.
        delatangle = 1.25f;
    }



    ///< summary>
    /// InitLockEffect
    ///</ summary >
    public void InitLockEffect(MRUserProfile userProfile)
    {
        // Unlock flag i belongs to monster id i + Global.MONSTER_INDEX_START and to model key i.
        for (int i = 0; i < userProfile.CharacterProfile.MonsterUnlock.Count; i++)
        {
            var monsterInfo = MonsterInfoMgr.GetInstance().getInfoById(i + Global.MONSTER_INDEX_START);
            var monsterProfile = userProfile.CharacterProfile.GetMRMonsterProfile(i + Global.MONSTER_INDEX_START);
            // A locked monster shows the "_DESAT" child of its base model and hides the normal
            // one.
            if (!userProfile.CharacterProfile.MonsterUnlock[i])
            {
                MRHelper.FindInChildren(MonsterModel[i], monsterInfo.Model + "_DESAT", true).SetActive(true);
                MRHelper.FindInChildren(MonsterModel[i], monsterInfo.Model, true).SetActive(false);
            }
            else
            {
                string name = monsterInfo.Model;
                // An unlocked monster uses the profile's chosen variant name when ModelList is
                // non-empty, otherwise the base Model name.
                if (monsterInfo.ModelList.Length > 0)
                {
                    name = monsterInfo.ModelList[monsterProfile.MonsterModel];
                }
                MRHelper.FindInChildren(MonsterModel[i], name + "_DESAT", true).SetActive(false);
                MRHelper.FindInChildren(MonsterModel[i], name, true).SetActive(true);
            }
        }
        _characterProfile = userProfile.CharacterProfile;
    }

    /// <summary>
    /// If the profile's MonsterModel indexes into ModelList, that variant is shown, and only
    /// variant 0 also has its "_DESAT" child hidden; otherwise the base Model pair is switched.
    /// </summary>
    public void UnlockEffect(int index,MonsterInfo info,MRMonsterProfile monsterProfile)
    {
        if(info.ModelList.Length>monsterProfile.MonsterModel)
        {
            if (monsterProfile.MonsterModel == 0)
            {
                MRHelper.FindInChildren(MonsterModel[index], info.ModelList[monsterProfile.MonsterModel] + "_DESAT", true).SetActive(false);
            }
            MRHelper.FindInChildren(MonsterModel[index], info.ModelList[monsterProfile.MonsterModel], true).SetActive(true);
        }
        else
        {
            MRHelper.FindInChildren(MonsterModel[index], info.Model + "_DESAT", true).SetActive(false);
            MRHelper.FindInChildren(MonsterModel[index], info.Model, true).SetActive(true);
        }
    }

    ///< summary>
    /// Awake
    ///</ summary >
    private void Awake()
    {
        // Caches this instance so the static instance getter does not need to search the scene.
        sInstance = this;
    }

    ///< summary>
    /// Start
    ///</ summary >
    private void Start()
    {
        Init();
    }

    ///< summary>
    /// Update
    ///</ summary >
    private void Update()
    {
        UpdatePos();
        for (int i = 0; i < _monsternum; i++)
        {
            MonsterTrans[i].LookAt(TarfgetTans);
        }

        UpdateMonsterState();
    }

    ///< summary>
    /// OnEnable
    ///</ summary >
    private void OnEnable()
    {
        Debug.Log("------instantiate monster----start" + Time.realtimeSinceStartup);
        Init();
        Debug.Log("-------instantiate monster---end" + Time.realtimeSinceStartup);
        // Jumps to the saved selection each time the object is enabled.
        Reset();
    }

    ///< summary>
    /// SetUIMonsterBuy
    ///</ summary >
    public void SetUIMonsterBuy(MRUIMonsterBuy uibuy)
    {
        monsterBuy = uibuy;
    }

    ///< summary>
    /// GetMonsterIndex
    ///</ summary >
    public int GetMonsterIndex(MRUserProfile userProfile, GameObject obj)
    {
        // Compares by reference and returns the slot key, or -1 when obj is not one of the
        // instances.
        foreach (var a in MonsterModel)
        {
            if (a.Value == obj)
            {
                return a.Key;
            }
        }
        return -1;
    }

    Dictionary<int, GameObject> removeModel;

    ///< summary>
    /// UpdateMonsterModel
    ///</ summary >
    public void UpdateMonsterModel(MRUserProfile userProfile)
    {
        MRMonsterProfile[] MonstersList = userProfile.CharacterProfile.Monsters.ToArray();

        for (int i = 0; i < MonstersList.Length; i++)
        {
            MonsterInfo info = MonstersList[i].GetMonsterInfo;
            // Profiles whose variant index falls outside ModelList are skipped.
            if (info.ModelList.Length > MonstersList[i].MonsterModel)
            {
                // The slot is derived from the id; for example, id MONSTER_INDEX_START + 2 gives
                // slot 2.
                int ind = MonstersList[i].MonsterID - Global.MONSTER_INDEX_START;
                string name = info.ModelList[MonstersList[i].MonsterModel];
                // Instantiate appends "(Clone)" to names, so a match means the chosen variant is
                // already shown and nothing is rebuilt.
                if (MonsterModel[ind].name != name + "(Clone)")
                {
                    // removeModel holds the old instance only while it is destroyed and is emptied
                    // again, so its count is zero between swaps.
                    removeModel.Add(removeModel.Count, MonsterModel[ind]);
                    GameObject.DestroyObject(removeModel[removeModel.Count - 1]);
                    removeModel.Remove(removeModel.Count - 1);

                    // The new variant goes under the same slot transform and repeats MonsterInit's
                    // material, camera, transform, layer and WarningTip setup.
                    MonsterModel[ind] = GameObject.Instantiate(Singleton<MRAssetManager>.Instance.Load(name)) as GameObject;
                    MonsterModel[ind].transform.parent = MonsterTrans[ind];

                    SelectedEffect[ind] = MRHelper.FindInChildren(MonsterModel[ind], "Skill_MagicMask", true);

                    int count = SelectedEffect[ind].GetComponent<Renderer>().materials.Length;

                    SelectedEffect[ind].SetActive(true);

                    Material[] allMat = new Material[count];

                    for (int j = 0; j < count; j++)
                    {
                        if (j == 0 && info.Id == Global.MONSTER_INDEX_START + 3)
                        {
                            allMat[j] = FlowMat;
                        }
                        else
                        {
                            allMat[j] = SelectedMat;
                        }
                    }

                    for (int j = 0; j < count; j++)
                    {
                        SelectedEffect[ind].GetComponent<Renderer>().materials = allMat;
                    }

                    if (MRHelper.FindInChildren(MonsterModel[ind], "Camera", false) != null)
                    {
                        MRHelper.FindInChildren(MonsterModel[ind], "Camera", false).SetActive(false);
                    }

                    MonsterModel[ind].transform.localPosition = Vector3.zero;
                    MonsterModel[ind].transform.localRotation = Quaternion.identity;
                    MonsterModel[ind].transform.localScale = Vector3.one * 0.5f;
					NGUITools.SetLayer(MonsterModel[ind], LayerMask.NameToLayer("Monster"));

                    var warningTip = MRHelper.FindInChildren(MonsterModel[ind],"WarningTip", false);
                    if(warningTip != null)
                    {
                        MRHelper.MRHideController(warningTip);
                    }
                }
            }
        }
    }

    ///< summary>
    /// ChangeSelectedEffect
    ///</ summary >
    public void ChangeSelectedEffect()
    {
        // Shows only the highlight whose slot index equals SelectedCharacterId and hides all the
        // others.
        for (int i = 0; i < SelectedEffect.Length; i++)
        {
            if (i == Singleton<MRData>.Instance.UserProfile.SelectedCharacterId)
            {
                SelectedEffect[i].SetActive(true);
            }
            else
            {
                SelectedEffect[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clearing _isholdon ends drag mode, _iscomplete enables the arrival check in UpdatePos, and
    /// _animationTime restarts the curve. For example, going from x 0.3 to slot 3 gives a target of
    /// 2.5 - 3.75 = -1.25.
    /// </summary>
    public void RefreshMonsterPoisition()
    {
        _isholdon = false;
        _iscomplete = true;

        _animationTime = 0;

        // Clears the drag origin; with x 0 inside the default limits, the next MoveSelf starts in
        // its linear branch.
        _monsterShowPos = Vector3.zero;
        if (curmonster != Global.inSelectionMonster)
        {
            MonsterModel[curmonster].SetActive(true);
        }
        curangle = transform.position.x;
        targetangle = 2.5f - delatangle * Global.inSelectionMonster;
    }

    ///< summary>
    /// UpdatePos
    ///</ summary >
    private void UpdatePos()
    {
        // Both branches advance the same slide, and only while _iscomplete is set does this branch
        // also test for arrival.
        if (_iscomplete)
        {
            //判断是否动画已经结束了.
            if (Mathf.Abs(transform.position.x - targetangle) <= 0.01f && _animationTime > 0.98f)
            {
                // Being within 0.01 of the target with curve time past 0.98 counts as arrival;
                // clearing the flag makes OnRotateComplete run once per slide.
                _iscomplete = false;
                OnRotateComplete();
            }
            else
            {
                // While a drag holds the row, the slide is frozen so that MoveSelf alone sets the
                // position.
                if (!_isholdon)
                {
                    _animationTime += Time.deltaTime *_animationSpeed;
                    float moveX = _monsterMoveCurve.Evaluate(_animationTime);

                    // Interpolates by the curve value. With start 0.3, target -1.25 and curve
                    // value 0.5, x = 0.3 + (-1.55 * 0.5) = -0.475; y and z stay fixed.
                    transform.position = new Vector3(curangle + (targetangle - curangle) * moveX, 5, -32.8f);
                }
            }
        }
        else
        {
            // After arrival the curve keeps being evaluated toward the same target until the next
            // RefreshMonsterPoisition.
            if (!_isholdon)
            {
                _animationTime += Time.deltaTime * _animationSpeed;
                float moveX = _monsterMoveCurve.Evaluate(_animationTime);

                transform.position = new Vector3(curangle + (targetangle - curangle) * moveX, 5, -32.8f);
            }
        }
    }

    ///< summary>
    /// Reset
    ///</ summary >
    public void Reset()
    {
        // Reactivates the previously current model before curmonster moves to the saved
        // SelectedCharacterId.
        MonsterModel[curmonster].SetActive(true);

        curmonster = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
        // The slot's x is set directly without the curve; for example, id 2 gives 2.5 - 2.5 = 0.
        targetangle = 2.5f - delatangle * curmonster;
        MonsterModel[Singleton<MRData>.Instance.UserProfile.SelectedCharacterId].SetActive(true);
        RotateSelf(targetangle);
    }

    ///< summary>
    /// RotateSelf
    ///</ summary >
    public void RotateSelf(float angle)
    {

        // Only x varies; y 5 and z -32.8 are used by every position write in this class.
        transform.position = new Vector3(angle, 5, -32.8f);
    }
    private static MRMonsterShow sInstance;

    public static MRMonsterShow instance
    {
        get
        {
            // When Awake has not yet cached an instance, falls back to the scene object named
            // MonsterShowPosition.
            if (sInstance == null)
            {
                var GO = MRSceneObj.Instance.Find("MonsterShowPosition");
                sInstance = GO.GetComponent<MRMonsterShow>();
            }
            return sInstance;
        }
    }

    ///< summary>
    /// MoveSelf
    ///</ summary >
    public void MoveSelf(float angle)
    {
        // Sets drag mode so UpdatePos stops sliding until RefreshMonsterPoisition clears it.
        _isholdon = true;

        float delta = 0;
        // Past the left limit, the raw position keeps accumulating and the shown x is limit +
        // Atan(overshoot), so it never lands more than pi/2 beyond the limit. With _range 5 and
        // raw x -7, the shown x is -6 + atan(-1) ≈ -6.79.
        if (_monsterShowPos.x < -1 - _range)
        {
            _monsterShowPos = new Vector3(_monsterShowPos.x + angle, 5, -32.8f);
            delta = _monsterShowPos.x + (1 + _range);
            transform.position = new Vector3(-(1 + _range) + Mathf.Atan(delta), 5, -32.8f);
        }
        else if (_monsterShowPos.x > 2.5f)
        {
            // Past the right limit at 2.5 the same compression applies; raw x 3.5 shows as 2.5 +
            // atan(1) ≈ 3.29.
            _monsterShowPos = new Vector3(_monsterShowPos.x + angle, 5, -32.8f);
            delta = _monsterShowPos.x - 2.5f;
            transform.position = new Vector3(2.5f + Mathf.Atan(delta), 5, -32.8f);
        }
        else
        {
            // Within the limits the move is linear, and the raw position follows the shown one.
            transform.position = _monsterShowPos = new Vector3(transform.position.x + angle, 5, -32.8f);
        }

        foreach (var s in MonsterTransfer)
        {
            if (s.isPlaying)
            {
                s.Stop();
            }
        }
    }

    private void OnRotateComplete()
    {
        // Only a changed selection is forwarded to MRMonsterSelection, while the buy UI is
        // refreshed on every arrival.
        if (curmonster != Global.inSelectionMonster)
        {
            curmonster = Global.inSelectionMonster;
            monsterSelection.startSelectMonster(curmonster, false);
        }

        foreach (var s in MonsterTransfer)
        {
            s.Play();
        }

        if (monsterBuy == null)
        {
            monsterBuy = (MRUIMonsterBuy)UIManager.Instance.getUIByType(MRUIType.UIMonsterBuy);
        }

        monsterBuy.selectOwnMonster();
    }

    private void UpdateMonsterState()
    {
        // Checks each owned monster every frame, in this order: RecoverRestSign false plays
        // RS_Exercise, currentfatigue ≤ 0 with RecoverFatigueSign false plays RS_Rest, and
        // anything else plays RS_Pending.
        if (_characterProfile != null)
        {
            for (int i = 0; i < _characterProfile.Monsters.Count; i++)
            {
                if (!_characterProfile.Monsters[i].RecoverRestSign())
                {
                    SetModelExerciseState(_characterProfile.Monsters[i].GetCurMonsterModel());
                }
                else if (_characterProfile.Monsters[i].currentfatigue <= 0 && !_characterProfile.Monsters[i].RecoverFatigueSign())
                {
                    SetModelTiredState(_characterProfile.Monsters[i].GetCurMonsterModel());
                }
                else
                {
                    SetModelNormalState(_characterProfile.Monsters[i].GetCurMonsterModel());
                }
            }
        }
    }
    private void SetModelNormalState(string name)
    {
        // Instances carry Unity's "(Clone)" suffix, so the model name is matched with the suffix
        // appended.
        name += "(Clone)";
        foreach (var m in MonsterModel.Values)
        {
            if (m.name == name)
            {
                Animator anim = m.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    // Playing only when the current state differs keeps the clip from restarting
                    // every frame.
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName("RS_Pending"))
                    {
                        anim.Play("RS_Pending");
                    }
                }
            }
        }
    }
    private void SetModelExerciseState(string name)
    {
        name += "(Clone)";
        foreach (var m in MonsterModel.Values)
        {
            if (m.name == name)
            {
                Animator anim = m.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName("RS_Exercise"))
                    {
                        anim.Play("RS_Exercise");
                        // Stops after the first instance that actually switched, whereas the
                        // pending-state method visits every matching instance.
                        return;
                    }
                }
            }
        }
    }
    private void SetModelTiredState(string name)
    {
        name += "(Clone)";
        foreach (var m in MonsterModel.Values)
        {
            if (m.name == name)
            {
                Animator anim = m.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsName("RS_Rest"))
                    {
                        anim.Play("RS_Rest");
                        return;
                    }
                }
            }
        }
    }
}
