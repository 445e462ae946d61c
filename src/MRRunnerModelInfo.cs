/*
 * Gathers and caches the parts of a runner model that other code drives: animators, skinned
 * meshes, the shield, pickup and charge masks, the head markers, and three cloned glow effects.
 * MRStart does all the work and should be called once, after the runner sits two levels below a
 * parent holding an MRCharacterMaterial and after MRScene, MRData and the info managers are ready.
 * Before that call, every property returns null, 0 or an empty list. MRHeadStateInfo pairs each
 * skill type with its marker object above the head.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CALVINEX;

/// <summary>
/// There is one entry per skill type in StateOnHeadInfoMgr. MRStart builds each entry and leaves
/// its Obj inactive.
/// </summary>
public class MRHeadStateInfo
{
    public MRSkillType SkillType;
    public GameObject Obj;
    public ParticleSystem[] Particles;
}

/// <summary>
/// This component is a lookup cache. Apart from what MRStart sets up, it holds no logic of its own.
/// </summary>
public class MRRunnerModelInfo : MonoBehaviour
{
    private MRScene _scene;
    private MRCharacterProfile _characterProfile;
    private int _id = 0;//对应RunnerTable表中该选手类型的ID
    private int _hp = 0;//对应RunnerTable表中该选手类型的hp
    /// <summary>
    /// Starts equal to _hp, because both are read from the same health entry.
    /// </summary>
    private int _maxHP = 0;//生命值上限
    private GameObject _rotateObj;//转身的模型
    private GameObject _allCrlObj;//要一起滚动的Object
    /// <summary>
    /// AnimatorStateInfo is a struct, so this is a copy taken once in MRStart and is not refreshed
    /// later.
    /// </summary>
    private AnimatorStateInfo _animatorStateInfo;
    private MonsterLevelInfo _monsterLevelInfo = null;
    private StaminaBaseInfo _staminaLevelInfo = null;
    private MRMonsterProfile _monsterProfile = null;
    private MRRunnerEquipment _equipment = null;
    private int _normalStrength = 0;
    private GameObject _skillMagicShield;//盾牌渲染的物体
    private SkinnedMeshRenderer _magicShieldRender;//盾牌
    private Material _holdAttackEffect;//设置选手保护罩
    private Material _otherAttackEffect;
    private MRCharacterMaterial _characterMaterial;
    private GameObject _pickupMask;
    private SkinnedMeshRenderer _pickupmaskRender;//技能被捡起之后显示的
    /// <summary>
    /// Holds the child named "hips", not "head". The head markers are parented to the parent of
    /// this object.
    /// </summary>
    private GameObject _head;//头部，下落，上升等控制用
    private float _defaultHeadHeight = 0;//初始的头部的高度

    private GameObject _chargeMask;//凝气状态下身体保护光罩的
    private SkinnedMeshRenderer _chargemaskRender;
    private Color _defaultColor;
    private MRMeshRenderEffect _chargeRenderEffect;
    private MRMeshRenderEffect _pickupRenderEffect;
    private MRMeshRenderEffect _strengthRenderEffect;

    private MRWarningTip _warningTip;
    //存放所有模型数据的集合
    private List<SkinnedMeshRenderer> _skinMeshRender = new List<SkinnedMeshRenderer>();
    private List<Mesh> _mesh = new List<Mesh>();
    //动画
    private List<Animator> _animators = new List<Animator>();
    //游戏里面所有用到的材质
    private List<Material> _originalMaterial = new List<Material>();
    //变换状态的时候所有
    private List<Material> _changeMaterial = new List<Material>();
    //头上拥有技能标志
    private float _heightOnHead = 1f;//头顶距离人物高度
    private List<MRHeadStateInfo> _stateOnHeadInfos = new List<MRHeadStateInfo>();
    public MRMonsterProfile MonsterProfile { get { return _monsterProfile; } }
    public MRRunnerEquipment Equipment { get { return _equipment; } }
    public int ID { get { return _id; } }
    public int HP { get { return _hp; } }
    public int MaxHP { get { return _maxHP; } }
    public List<Animator> Animators { get { return _animators; } }
    public AnimatorStateInfo AnimatorStateInfo { get { return _animatorStateInfo; } }
    public GameObject RotateObj { get { return _rotateObj; } }
    public GameObject AllCrlObj { get { return _allCrlObj; } }
    public MonsterLevelInfo MonsterLevelInfo { get { return _monsterLevelInfo; } }
    public StaminaBaseInfo StaminaLevelInfo { get { return _staminaLevelInfo; } }
    public int NormalStrength { get { return _normalStrength; } }
    public List<SkinnedMeshRenderer> SkinMeshRender { get { return _skinMeshRender; } }
    public List<Mesh> SkinMesh { get { return _mesh; } }
    public GameObject SkillMagicShield { get { return _skillMagicShield; } }
    public SkinnedMeshRenderer MagicShieldRender { get { return _magicShieldRender; } }
    public List<Material> OriginalMaterial { get { return _originalMaterial; } }
    public MRCharacterMaterial CharacterMaterial { get { return _characterMaterial; } }
    public Material HoldAttackEffect { get { return _holdAttackEffect; } }
    public Material OtherAttackEffect { get { return _otherAttackEffect; } }
    public List<Material> ChangeMaterial { get { return _changeMaterial; } }
    public GameObject PickupMask { get { return _pickupMask; } }
    public SkinnedMeshRenderer PickupmaskRender { get { return _pickupmaskRender; } }
    public GameObject Head { get { return _head; } }
    public float DefaultHeadHeight { get { return _defaultHeadHeight; } }
    public float HeightOnHead { get { return _heightOnHead; } }
    public List<MRHeadStateInfo> StateOnHeadInfos { get { return _stateOnHeadInfos; } }
    public GameObject ChargeMask { get { return _chargeMask; } }
    public SkinnedMeshRenderer ChargemaskRender { get { return _chargemaskRender; } }
    public MRMeshRenderEffect ChargeRenderEffect { get { return _chargeRenderEffect; } }
    public MRMeshRenderEffect PickupRenderEffect { get { return _pickupRenderEffect; } }
    public MRMeshRenderEffect StrengthRenderEffect { get { return _strengthRenderEffect; } }
    public MRWarningTip WarningTip { get { return _warningTip; } }

    /// <summary>
    /// Setup runs in a fixed order. The change materials are built from the shield's slot count
    /// before they are assigned to the pickup and charge masks. The charge mask then gets those
    /// materials before it is cloned three times, and the warning tip is started last.
    /// </summary>
    public void MRStart(MRMonsterProfile monsterProfile)
    {
        _scene = MRScene.Instance;
        _characterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile;
        _monsterProfile = monsterProfile;
        _equipment = gameObject.GetComponentInChildren<MRRunnerEquipment>();
        _id = _monsterProfile.MonsterID;
        // Both values come from the health table entry for this monster ID and health level.
        _hp = _maxHP = HealthLevelInfoMgr.Instance.GetHealthLevelInfo(_monsterProfile.MonsterID, _monsterProfile.HealthLevel).Health;
        Animator[] animator = gameObject.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animator.Length; ++i)
        {
            // AlwaysAnimate keeps the animator updating even when the renderer is off screen.
            animator[i].cullingMode = AnimatorCullingMode.AlwaysAnimate;
            // The Contains check keeps each animator only once.
            if (!_animators.Contains(animator[i]))
            {
                _animators.Add(animator[i]);
            }
        }
        // This requires at least one Animator under the object; with none, indexing [0] throws.
        _animatorStateInfo = _animators[0].GetNextAnimatorStateInfo(0);
        _rotateObj = _animators[0].gameObject;
        if (!_scene.IsForward)//如果不是正向跑则把模型旋转180.
        {
            // Adds 180° around the Y axis. For example, a local yaw of 0 becomes 180, so a runner
            // going backward faces its direction of travel.
            _rotateObj.transform.localEulerAngles += 180 * Vector3.up;
        }
        _allCrlObj = MRHelper.FindInChildren(gameObject, "all_crl", false);//人物所有模型的联动父物体-用于抖动
        _monsterLevelInfo = _monsterProfile.GetMonsterLevelInfo;//怪物的信息
        _staminaLevelInfo = StaminaLevelInfoMgr.Instance.GetStaminaLevelInfo(_monsterProfile.MonsterID, _monsterProfile.StaminaLevel);
        _normalStrength = Singleton<MRData>.Instance.UserProfile.GetSelectedStrengthInfo(_monsterProfile).Strength;
        //获得所有需要材质变化的集合
        SkinnedMeshRenderer[] skinnedMeshRender = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skinnedMeshRender.Length; ++i)
        {
            if (!_skinMeshRender.Contains(skinnedMeshRender[i]))
            {
                _skinMeshRender.Add(skinnedMeshRender[i]);
            }
        }
        // _mesh is filled in step with _skinMeshRender, so index i in one matches index i in the
        // other.
        for (int i = 0; i < _skinMeshRender.Count; i++)
        {
            _mesh.Add(_skinMeshRender[i].sharedMesh);
        }
        _skillMagicShield = MRHelper.FindInChildren(gameObject, "Skill_MagicMask", true);
        _magicShieldRender = _skillMagicShield.GetComponent<SkinnedMeshRenderer>();
        // Unity's Renderer.materials returns copies made for this renderer, so _originalMaterial
        // holds the shield's own instances.
        Material[] magicShield = _magicShieldRender.GetComponent<Renderer>().materials;
        for (int i = 0; i < magicShield.Length; ++i)
        {
            if (!_originalMaterial.Contains(magicShield[i]))
            {
                _originalMaterial.Add(magicShield[i]);
            }
        }
        // Climbs two parents up and searches from there. This throws if the runner has fewer than
        // two ancestors or if no MRCharacterMaterial is found.
        _characterMaterial = transform.parent.parent.gameObject.GetComponentInChildren(typeof(MRCharacterMaterial)) as MRCharacterMaterial;
        _holdAttackEffect = _characterMaterial._holdAttackMaterial;
        // Only the monster whose ID is MONSTER_INDEX_START + 3 gets _otherAttackEffect. For all
        // other monsters it stays null.
        if (_monsterLevelInfo.MonsterID == Global.MONSTER_INDEX_START + 3)
        {
            _otherAttackEffect = _characterMaterial._flowMaterial;
        }
        // Builds one material per shield slot, so the array fits the mask renderers that receive
        // it. For example, with 3 slots the special monster gets [flow, hold, hold] and every
        // other monster gets [hold, hold, hold].
        for (int i = 0; i < magicShield.Length; ++i)
        {
            if (i == 0 && _otherAttackEffect != null)
            {//龙的头部不用改变材质，因为要换线上
                _changeMaterial.Add(_otherAttackEffect);
            }
            else
            {
                _changeMaterial.Add(_holdAttackEffect);
            }

        }
        _pickupMask = MRHelper.FindInChildren(gameObject, "Pickup", true);
        _pickupmaskRender = _pickupMask.GetComponent<SkinnedMeshRenderer>();
        // Gives the pickup mask the change materials in place of its own.
        _pickupmaskRender.GetComponent<Renderer>().materials = _changeMaterial.ToArray();
        _head = MRHelper.FindInChildren(gameObject, "hips", false);
        _defaultHeadHeight = _head.transform.localPosition.y;
        // Measures the gap from the hips to the head and adds 1.5. For example, a head at local y
        // 1.2 and hips at 0.9 give 1.2 − 0.9 + 1.5 = 1.8.
        _heightOnHead = MRHelper.FindInChildren(gameObject, "head", false).transform.localPosition.y - _head.transform.localPosition.y + 1.5f;
        MRHeadStateInfo tempInfo = null;
        foreach (KeyValuePair<MRSkillType, StateOnHeadInfo> info in StateOnHeadInfoMgr.Instance.Infos)
        {
            tempInfo = new MRHeadStateInfo();
            tempInfo.SkillType = info.Key;
            // Unity names instantiated objects "<name>(Clone)", so a marker created earlier is
            // found and reused instead of being spawned again.
            tempInfo.Obj = MRHelper.FindInChildren(gameObject, info.Value.Prefab + "(Clone)", false);
            if (tempInfo.Obj != null)
            {
                tempInfo.Particles = tempInfo.Obj.GetComponentsInChildren<ParticleSystem>();
            }
            else
            {
                // When no marker exists, the prefab is loaded and instantiated, then placed next
                // to the hips. Setting transform.parent keeps the world position.
                tempInfo.Obj = GameObject.Instantiate(Singleton<MRAssetManager>.Instance.Load(info.Value.Prefab) as GameObject) as GameObject;
                tempInfo.Obj.transform.parent = _head.transform.parent;
                tempInfo.Particles = tempInfo.Obj.GetComponentsInChildren<ParticleSystem>();
            }
            _stateOnHeadInfos.Add(tempInfo);
            // Both paths end here, so every marker starts hidden.
            tempInfo.Obj.SetActive(false);
        }
        _chargeMask = MRHelper.FindInChildren(gameObject, "Skill_Charge", true);
        _chargemaskRender = _chargeMask.GetComponent<SkinnedMeshRenderer>();
        _chargeMask.GetComponent<Renderer>().materials = _changeMaterial.ToArray();
        // The null checks mean each of the three effects is created only on the first call.
        if (_chargeRenderEffect == null)
        {
            _chargeRenderEffect = new MRMeshRenderEffect();
            // The clone is made after the change materials are assigned to the charge mask, so it
            // starts with those materials.
            _chargeRenderEffect.RenderObj = GameObject.Instantiate(_chargeMask);
            _chargeRenderEffect.RenderObj.name = "ChargeEffect";
            // Parents the clone under the child named by GetCurMonsterModel. The local position,
            // rotation and scale are then reset so the clone lies exactly over the model, since
            // setting the parent alone keeps the world transform.
            _chargeRenderEffect.RenderObj.transform.parent = MRHelper.FindInChildren(gameObject, _monsterProfile.GetCurMonsterModel(), true).transform;
            _chargeRenderEffect.RenderObj.transform.localPosition = Vector3.zero;
            _chargeRenderEffect.RenderObj.transform.localRotation = Quaternion.identity;
            _chargeRenderEffect.RenderObj.transform.localScale = Vector3.one;
            _chargeRenderEffect.MeshRender = _chargeRenderEffect.RenderObj.GetComponent<SkinnedMeshRenderer>();
            _chargeRenderEffect.Particles = _chargeRenderEffect.RenderObj.GetComponentsInChildren<ParticleSystem>();
        }

        if (_pickupRenderEffect == null)
        {
            _pickupRenderEffect = new MRMeshRenderEffect();
            _pickupRenderEffect.RenderObj = GameObject.Instantiate(_chargeMask);
            _pickupRenderEffect.RenderObj.name = "PickupEffect";
            _pickupRenderEffect.RenderObj.transform.parent = MRHelper.FindInChildren(gameObject, _monsterProfile.GetCurMonsterModel(), true).transform;
            _pickupRenderEffect.RenderObj.transform.localPosition = Vector3.zero;
            _pickupRenderEffect.RenderObj.transform.localRotation = Quaternion.identity;
            _pickupRenderEffect.RenderObj.transform.localScale = Vector3.one;
            _pickupRenderEffect.MeshRender = _pickupRenderEffect.RenderObj.GetComponent<SkinnedMeshRenderer>();
            _pickupRenderEffect.Particles = _pickupRenderEffect.RenderObj.GetComponentsInChildren<ParticleSystem>();
            // Unlike the charge effect, the pickup effect starts inactive.
            _pickupRenderEffect.RenderObj.SetActive(false);
        }

        if (_strengthRenderEffect == null)
        {
            _strengthRenderEffect = new MRMeshRenderEffect();
            _strengthRenderEffect.RenderObj = GameObject.Instantiate(_chargeMask);
            _strengthRenderEffect.RenderObj.name = "StrengthEffect";
            _strengthRenderEffect.RenderObj.transform.parent = MRHelper.FindInChildren(gameObject, _monsterProfile.GetCurMonsterModel(), true).transform;
            _strengthRenderEffect.RenderObj.transform.localPosition = Vector3.zero;
            _strengthRenderEffect.RenderObj.transform.localRotation = Quaternion.identity;
            _strengthRenderEffect.RenderObj.transform.localScale = Vector3.one;
            _strengthRenderEffect.MeshRender = _strengthRenderEffect.RenderObj.GetComponent<SkinnedMeshRenderer>();
            _strengthRenderEffect.Particles = _strengthRenderEffect.RenderObj.GetComponentsInChildren<ParticleSystem>();
            if (_strengthRenderEffect.MeshRender != null)
            {
                // Renderer.materials gives this clone its own material instances, so the red
                // outline does not reach the charge or pickup effects.
                foreach (var material in _strengthRenderEffect.MeshRender.materials)
                {
                    // Materials whose shader has no _OutlineColour property are left unchanged.
                    if (material.HasProperty("_OutlineColour"))
                    {
                        material.SetColor("_OutlineColour", Color.red);
                    }
                }
            }
            _strengthRenderEffect.RenderObj.SetActive(false);
        }
        // This requires an MRWarningTip below the runner; otherwise the next line throws.
        _warningTip = gameObject.GetComponentInChildren<MRWarningTip>();
        _warningTip.MRStart();
    }
}
