/*
 * Runs a pool of flying pickups shown in sky mode: MRStart creates 30 copies of the type's prefab,
 * each wrapped in a PickupInfo that moves itself along local -z. While sky mode runs, Update keeps
 * up to three formation groups alive. It starts a new group from a random SkyModeInfo on each
 * frame that has a free slot, and releases groups whose members have all been reset.
 * CheckCollision resets the pickup it hits, which returns it to the pool, and Picked turns a
 * collected pickup into sound, counters, score and a particle effect.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

//道具控制器 
public class MRPickupFly : MRTimeReactor
{
    //道具最快飞行速度
    private const float DELTAPICKUPTIME = 1.0f;
    //道具飘出时的位置最小值
    private const float MINPOSITIONZ = 70.0f;
    //场景
    private MRScene _scene;

    private MRRunner _runner;

    //道具飞行开始
    private bool _startFly;

    private StageObjectInfo _info;

    private MRCounter mMRCounter;

    private float _curPickupTime;

    //道具类型
    public StageObjectType pickupType = StageObjectType.PICKUP_FLY_Coin_01;

    //道具信息类型
    public class PickupInfo
    {
        public GameObject PickupPrefab;
        //边框
        private Bounds _pickupBounds;

        /// <summary>
        /// Reused by the PickupBounds getter so that no new Bounds is built for each query; callers
        /// get a copy because Bounds is a struct.
        /// </summary>
        private Bounds _tempPickupBounds = new Bounds();

        //动画
        public Animation PickupAnimation;

        public List<ParticleSystem> PickupFX = new List<ParticleSystem>();

        //道具是否使能控制
        public bool Enabled;

        /// <summary>
        /// Extra height added to the centre only when no coin container applies.
        /// </summary>
        public float _height;

        /// <summary>
        /// Returns a box of the stored size centred on CenterPos, so the collision box follows the
        /// moving object; the setter supplies only the size.
        /// </summary>
        public Bounds PickupBounds
        {
            get
            {
                _tempPickupBounds.center = CenterPos;
                _tempPickupBounds.size = _pickupBounds.size;

                return _tempPickupBounds;
            }
            set
            {
                _pickupBounds = value;
            }
        }

        //当前道具位置
        public Vector3 CurrentPos
        {
            get
            {
                // Undoes the offset that StartPickup adds and gives back formation coordinates:
                // StartPickup with (0, 0, 10) sets the local position to (0, 90, 160), and this
                // returns (0, 0, 10).
                return PickupPrefab.transform.localPosition - new Vector3(0,90,150);
            }
        }

        //添加控制道具中心位置
        public Vector3 CenterPos
        {
            get
            {
                // When a container is found and the prefab is active, the centre is one unit above
                // the container; otherwise it is one unit plus _height above the prefab root.
                if (_coinContainer != null && PickupPrefab.activeSelf)
                {
                    return _coinContainer.transform.position + new Vector3(0f, 1f, 0f);
                }
                if (_levelUpCoinContainer != null && PickupPrefab.activeSelf)
                {
                    return _levelUpCoinContainer.transform.position + new Vector3(0f, 1f, 0f);
                }
                return PickupPrefab.transform.position + new Vector3(0f, 1f + _height, 0f);
            }
        }

        private GameObject _coinContainer;

        private GameObject _levelUpCoinContainer;

        private GameObject _pickupCoin;

        //道具飘动速度
        private float _speed;
        //道具开始飘动
        public void StartPickup(Vector3 v,float s)
        {
            PickupPrefab.SetActive(true);
            Enabled = true;
            _speed = s;
            PickupPrefab.transform.localPosition = v + new Vector3(0,90,150);
        }
        //道具飘动速度
        public void MRUpdate()
        {
            // Moves along local -z at the group's speed until UpdateFlyPickup resets the pickup at
            // MINPOSITIONZ.
            PickupPrefab.transform.localPosition += Vector3.back * _speed * Time.deltaTime;
        }

        public void MRStart()
        {
            // Looks up the child "PickupContainer" that CenterPos uses.
            _coinContainer = MRHelper.FindInChildren(PickupPrefab, "PickupContainer");
        }
        //重设道具
        public void Reset()
        {
            foreach (ParticleSystem fx in PickupFX)
            {
                fx.Stop();
            }

            // Deactivating the prefab and clearing Enabled frees this entry for
            // CheckStartFlyPickup and removes it from the checks in CheckCollision and
            // UpdateFlyPickup.
            if (PickupPrefab.activeSelf)
            {
                PickupPrefab.SetActive(false);
            }

            PickupPrefab.transform.localPosition = Vector3.zero; ;
            Enabled = false;
        }
    }

    //道具每行显示最多个数
    private int _pickupCount = 30;

    //道具速度
    private float _pickupSpeed = 10F;

    //List：每次最多出现道具列数
    //共有飞行道具的情况下道具列表
    private List<PickupInfo> _pickupInfos = new List<PickupInfo>();

    //List：道具列表
    //共飞行道具的情况下道具组列表
    private List<List<PickupInfo>> _pickupGroup = new List<List<PickupInfo>>();

    //组模块
    private int _pickupGroupNum = 3;

    //临时列表 用于刷新当前动态列表
    private List<List<PickupInfo>> _pickupGroupTemp = new List<List<PickupInfo>>();

    /// <summary>
    /// Number of groups currently alive, compared with _pickupGroupNum to decide whether a new
    /// group may start.
    /// </summary>
    private int _pickupGroupNumCurrent;

    //飞行道具是否使能控制
    public bool Enabled
    {
        get
        {
            return this.enabled;
        }
    }
    //飞行道具信息列表
    public List<PickupInfo> PickupInfos
    {
        get
        {
            return _pickupInfos;
        }
    }

    //获得的道具金币
    public int PickupGold
    {
        get
        {
            // Returns the coin value from the stage info for the four coin types, and zero for any
            // other type.
            int gold = 0;
            switch (pickupType)
            {
                case StageObjectType.PICKUP_Coin_01:
                    gold = _info.Coin;
                    break;
                case StageObjectType.PICKUP_Coin_Chaser:
                    gold = _info.Coin;
                    break;
                case StageObjectType.PICKUP_Coin_Float:
                    gold = _info.Coin;
                    break;
                case StageObjectType.PICKUP_FLY_Coin_01:
                    gold = _info.Coin;
                    
                    break;
            }
            return gold;
        }
    }

    //获得道具水晶
    public int PickupCrystals
    {
        get
        {
            // The crystal count is also read from the info's Coin field, and only for
            // PICKUP_Crystal_01.
            int cryCount = 0;
            switch (pickupType)
            {
                case StageObjectType.PICKUP_Crystal_01:
                    cryCount = _info.Coin;
                    break;
            }
            return cryCount;

        }
    }

    public void MRStart()
    {
        //获得场景
        _scene = MRScene.Instance;
        //获得跑角
        _runner = _scene.GetMainRunnerController().Runner;

        //获得模式统计类
        mMRCounter = MRScene.Instance.Counter;

        _info = StageObjectInfoMgr.GetInstance().GetInfoByType(pickupType);
        //初始化道具载入资源
        object o = CALVINEX.MRAssetManager.Instance.Load(_info.Prefab);
        GameObject prefab = o as GameObject;
        // A second load is attempted when the first result is not a GameObject.
        if (prefab == null)
        {
            prefab = CALVINEX.MRAssetManager.Instance.Load(_info.Prefab) as GameObject;
        }
        //创建道具点
        for (int i = 0; i < _pickupCount; i++)
        {
            PickupInfo info = new PickupInfo();

            GameObject pickup = UnityEngine.Object.Instantiate(prefab) as GameObject;

            pickup.transform.parent = this.transform;

            info.PickupPrefab = pickup;

            // Collects every particle system under this object at this moment, so each entry holds
            // the systems of all instances created so far, including its own; Reset stops all of
            // them.
            ParticleSystem[] pickupFXs = this.transform.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem p in pickupFXs)
            {
                info.PickupFX.Add(p);
            }

            // Local box 3 wide, 3 high and 6 deep; only its size matters, because the getter
            // re-centres it.
            info.PickupBounds = new Bounds(new Vector3(0, 0.5f, 0), new Vector3(3, 3, 6));

            info.PickupAnimation = pickup.GetComponentInChildren<Animation>();

            info.Enabled = false;
            info.MRStart();

            _pickupInfos.Add(info);
        }

        // Leaves the whole pool idle and the object inactive until StartPickupFly is called.
        Reset();
    }

    private void Update()
    {
        if (_scene != null && _scene.GamePause)
        {
            return;
        }

        // Groups advance before new ones start, so a group released this frame frees its slot at
        // once.
        if (_scene.State == MRRaceState.SkyMode && _scene._skyModeStart)
        {
            UpdateFlyPickup();
            CheckStartFlyPickup();
        }
    }

    private void CheckStartFlyPickup()
    {

        // At most one group starts per frame, and no more than _pickupGroupNum are alive at a
        // time.
        if (_pickupGroupNumCurrent < _pickupGroupNum)
        {

            int skyModeID = UnityEngine.Random.Range(0, SkyModeInfoMgr.GetInstance().Infos.Count);
            SkyModeInfo info = SkyModeInfoMgr.GetInstance().GetInfoByID(skyModeID);

            Vector3 startPos = new Vector3(0, 0, 0);
            // A new group begins info.distance beyond the last pickup of the newest group, on the
            // centre line; if there is no such pickup, it starts at the origin.
            if (_pickupGroup.Count > 0 && _pickupGroup[_pickupGroup.Count - 1].Count > 0)
            {
                startPos = _pickupGroup[_pickupGroup.Count - 1][_pickupGroup[_pickupGroup.Count - 1].Count - 1].CurrentPos;
                startPos = new Vector3(0, 0, startPos.z + info.distance); 
            }

            List<PickupInfo> pickupInfo = new List<PickupInfo>();
            for (int i = 0; i < info.num; i++)
            {
                // With change set, the second half of the group steps back in x and y while still
                // advancing in z; for example, num 4 with x of 1 gives x values of 1, 2, 1 and 0.
                if (info.change == true && i >= info.num * 0.5f)
                {
                    startPos = new Vector3(startPos.x - info.x, startPos.y - info.y, startPos.z + info.z);
                }
                else
                {
                    startPos = new Vector3(startPos.x + info.x, startPos.y + info.y, startPos.z + info.z);
                }
                // Takes the first free pool entry and removes it from any older group list that
                // still holds it; when the pool runs out, the group simply ends up with fewer
                // pickups.
                foreach (PickupInfo pi in _pickupInfos)
                {
                    if (pi.Enabled == false)
                    {
                        foreach (List<PickupInfo> group in _pickupGroup)
                        {
                            group.Remove(pi);
                        }
                        pi.StartPickup(startPos, info.speed);
                        pickupInfo.Add(pi);
                        break;
                    }
                }
            }
            // Even an empty group counts toward the limit until UpdateFlyPickup releases it on its
            // next pass.
            _pickupGroup.Add(pickupInfo);
            _pickupGroupNumCurrent++;
        }
    }

    private void UpdateFlyPickup()
    {
        foreach (PickupInfo pi in _pickupInfos)
        {
            if (pi.Enabled == true && pi.PickupPrefab.activeSelf == true)
            {
                // MINPOSITIONZ is measured in local space; because StartPickup adds 150 to z, the
                // reset happens at a formation z of -80.
                if (pi.PickupPrefab.transform.localPosition.z <= MINPOSITIONZ)
                {
                    pi.Reset();
                }
            }
        }

        // Iterates over a copy because groups are removed from _pickupGroup inside the loop, and
        // changing a List while enumerating it throws.
        _pickupGroupTemp.Clear();

        foreach (List<PickupInfo> pilist in _pickupGroup)
        {
            _pickupGroupTemp.Add(pilist);
        }

        foreach (List<PickupInfo> pilist in _pickupGroupTemp)
        {
            bool release = true;
            foreach (PickupInfo pi in pilist)
            {
                if (pi.Enabled == true)
                {
                    release = false;
                    pi.MRUpdate();
                }
            }

            // A group with no enabled members is dropped and its slot is returned.
            if (release == true)
            {
                _pickupGroup.Remove(pilist);
                _pickupGroupNumCurrent--;
            }
                
        }
    }

    public void Reset()
    {
        _startFly = false;

        _pickupGroup.Clear(); 

        for (int i = 0; i < _pickupInfos.Count; i++)
        {
            _pickupInfos[i].Reset();
        }

        _pickupGroupNumCurrent = 0;

        // Deactivating the object stops Update, so nothing moves or spawns until StartPickupFly is
        // called.
        gameObject.SetActive(false);
    }
    //道具开始飘动
    public void StartPickupFly()
    {
        _startFly = true;
        gameObject.SetActive(true);
    }

    //碰撞监测
    public bool CheckCollision(MRRunner runner)
    {
        // Resets the first enabled, active pickup whose bounds meet the runner's bounds and
        // reports a hit, so at most one pickup is used up per call.
        foreach (PickupInfo pi in _pickupInfos)
        {
            if (pi.Enabled == true && pi.PickupPrefab.activeSelf == true)
            {
                if (pi.PickupBounds.Intersects(runner.pickupBounds))
                {
                    pi.Reset(); 
                    return true;
                }
            }
        }

        return false;
    }

    //判断道具被获得以后的操作
    public void Picked(MRRunnerController Runner)
    {
        // Nothing happens when this object is inactive, or for bombs and rotten apples while the
        // runner is recovering from a hit or is in either jump state.
        if(!gameObject.activeSelf 
            || ((pickupType == StageObjectType.PICKUP_Bomb || pickupType == StageObjectType.PICKUP_Rotten_Apple) 
            && (Runner.IsHurtedRecover || Runner.State == MRRunnerState.RS_Jump 
            || Runner.State == MRRunnerState.RS_Jump_High)
            ))
        {
            return;
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_Level_Coins_Pick, MRScene.Instance.MainCamera.gameObject);


        mMRCounter.addPickupObjectCount(_info.finishModeType, _info.Amount); //实现玩家的挑战任务

        //统计玩家获得的道具分
        mMRCounter.CalculateScore(_info.Score, transform);

        // Keeps the running score from going below zero after this pickup's score is added.
        if (mMRCounter.Score < 0)
        {
            mMRCounter.Score = 0;
        }


        //道具获得以后获取获得粒子特效
        PlayPickParticle(Runner);

    }

    //获得道具粒子特效
    private ParticleSystem[] _pickupBodyFX;

    private int _fxNum = 0;
    //获得道具粒子特效
    private void PlayPickParticle(MRRunnerController Runner)
    {
        
        // Attaches the scene's effect for this type to the runner, resets its local transform and
        // plays all of its particle systems.
        GameObject pickUpFX = MRScene.Instance.getPickUpFXByType(pickupType);
        
        if (pickUpFX != null)
        {
            pickUpFX.transform.parent = Runner.transform;
            pickUpFX.transform.localPosition = Vector3.zero;
            pickUpFX.transform.localRotation = Quaternion.identity;
            pickUpFX.transform.localScale = Vector3.one;
            
            _pickupBodyFX = pickUpFX.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem fx in _pickupBodyFX)
            {
                fx.Play();
            }
        }
        else
        {
            // When no effect exists yet, asks the scene to create one from _info and retries once.
            // Because _fxNum is never reset, this happens at most once per instance, and later
            // misses play nothing.
            if (_fxNum < 1)
            {
                _fxNum++;

                MRScene.Instance.initPickupFX(_info);

                PlayPickParticle(Runner);
            }
        }
        
        
    }

    /// <summary>
    /// Timer callback required by MRTimeReactor; it does nothing here.
    /// </summary>
    public override void OnTime()
    { 
    }
}
