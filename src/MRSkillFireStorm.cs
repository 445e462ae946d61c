/*
 * Runs a boss fire-storm attack that spits six fireballs toward random lanes while the camera
 * swings up to a high anchor and then returns. MRStart caches the camera rig, three camera anchors
 * and the boss head, and pre-creates the fireballs. doLogic starts a timer-driven chain:
 * startSpawning places the fireballs one by one, then continueSpit flings them outward and
 * CameraMoveUp lifts the camera. The skill ends through changeCamera and Cancontrol once the
 * public hasDestroyFireball counter reaches 6. gameOver and Reset undo the camera move, fireballs
 * and input locks when the race ends or the skill is reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALVINEX;

public class MRSkillFireStorm : MRSkillBase
{
    /// <summary>
    /// Number of fireballs per cast; it sizes both per-fireball arrays and bounds every spawn and
    /// spit loop.
    /// </summary>
    private const int _fireNum = 6;
    private GameObject _fireball;
    private GameObject _fireRes;
    private Transform _camera;
    /// <summary>
    /// Set while the camera is returning to its resting pose, so changeCamera runs only once per
    /// return.
    /// </summary>
    private bool _isChangeCamera = false;
    /// <summary>
    /// Set after the first update that sees the race ending, so gameOver runs only once.
    /// </summary>
    private bool _isGameOver = false;
    public bool _isHurt = false;
    /// <summary>
    /// Counts fireballs dealt with during a cast; reaching 6 triggers changeCamera from MRUpdate.
    /// </summary>
    public int hasDestroyFireball = 0;

    private MRFireStormController _controller;
    public GameObject bossMouse;
    /// <summary>
    /// Fireball instances, reused across casts and re-created in startSpawning if an entry is null.
    /// </summary>
    private GameObject[] _firestorm = new GameObject[_fireNum];
    public ParticleSystem _bombParticle;

    public Vector3 cameraPos = new Vector3(0f, 8.3f, -2.38f);
    /// <summary>
    /// Resting local position of the camera rig, overwritten in MRStart and used as the target when
    /// the camera comes back.
    /// </summary>
    private Vector3 cameraOldPos = new Vector3(0f, 3f, 0f);
    public Vector3 cameraRot = new Vector3(-45f, 0f, 0f);
    private Vector3 cameraOldRot = Vector3.zero;

    public Vector3 fireballPos = new Vector3(0, 3, -5f);
    /// <summary>
    /// Per-fireball lane targets filled by startSpawning and read by continueSpit.
    /// </summary>
    private Vector3[] fireballMovePos = new Vector3[_fireNum];

    private float cameraMoveupTime = 1;
    private float fireSpitTime = 1;
    private float fireballMoveTime = 3;

    private GameObject Camerapos_00;
    private GameObject Camerapos_01;
    private GameObject Camerapos_02;

    /// <summary>
    /// Lane numbers already picked in the current cast, kept distinct; CameraMoveUp clears it.
    /// </summary>
    List<int> xNum = new List<int>();

    private MRRunnerController _mainRunnerController;
    private MRScene _scene;
    private MRTrackLine _targetTrackLine;
    public GameObject _monsterPos;

    public override void MRStart()
    {
        skillType = MRSkillType.FireStrom;
        // The parent of the main camera is moved, not the camera itself, so the anchors are looked
        // up under that parent's own parent.
        _camera = MRScene.Instance.MainCamera.transform.parent;
        cameraOldPos = _camera.localPosition;

        bossMouse = MRHelper.FindInChildren(gameObject, "head");

        Camerapos_00 = MRHelper.FindInChildren(_camera.parent.gameObject, "Camerapos_00");
        Camerapos_01 = MRHelper.FindInChildren(_camera.parent.gameObject, "Camerapos_01");
        Camerapos_02 = MRHelper.FindInChildren(_camera.parent.gameObject, "Camerapos_02");


        _fireRes = MRAssetManager.Instance.Load("Boss01_FireBall_Small") as GameObject;
        // Pre-creates every fireball with its controller so the first cast does not have to
        // instantiate them.
        for (int i = 0; i < _fireNum; i++)
        {
            _firestorm[i] = Instantiate(_fireRes) as GameObject;
            MRFireStormController _controller = _firestorm[i].AddComponent<MRFireStormController>();
            _controller.setBoss(transform);
            _controller.MRStart();
        }

        GameObject tempRes = MRAssetManager.Instance.Load("Boss01_bomb") as GameObject;
        GameObject tempGo = (GameObject)Instantiate(tempRes);
        tempGo.transform.parent = transform;
        tempGo.transform.localPosition = Vector3.zero;
        tempGo.transform.localRotation = Quaternion.identity; ;
        _bombParticle = tempGo.GetComponentInChildren<ParticleSystem>();

        _scene = MRScene.Instance;
        _mainRunnerController = _scene.GetMainRunnerController();
        _targetTrackLine = _scene.GetTrackLine(2);

        // Empty holder that startSpawning parents under the runner; the fireballs hang from it so
        // their local lane offsets follow the runner.
        _monsterPos = new GameObject("firestorm");

        base.MRStart();
    }

    public override void MRUpdate()
    {
        MRCameraLaser msl = MRCameraManager.Instance.gameObject.GetComponentInChildren<MRCameraLaser>();
        // Only the first update that sees the end state returns early; later updates fall through
        // to the normal logic.
        if (MRScene.Instance.State == MRRaceState.Ended || MRScene.Instance.State == MRRaceState.Ending || msl._isPlayEnd)//死亡或通过后停止发射火球
        {
            if (!_isGameOver)
            {
                gameOver();
                _isGameOver = true;
                return;
            }
        }
        // Keys 1 to 3 move the camera to the matching anchor and key 4 starts the return, every
        // frame.
        cameraChangeTest();
        if (hasDestroyFireball >= 6)
        {
            changeCamera();
        }
        base.MRUpdate();
    }

    private void gameOver()
    {
        // Fireballs are reset through their controllers rather than destroyed, so the next cast
        // can reuse them.
        for (int i = 0; i < _fireNum; i++)
        {
            if (_firestorm[i] != null)
            {
                MRFireStormController _controller = _firestorm[i].GetComponent<MRFireStormController>();
                _controller.MRReset();
            }
        }
        // Running tweens are stopped first so the return tweens are not fighting earlier camera
        // moves.
        iTween.Stop(_camera.gameObject);
        iTween.RotateTo(_camera.gameObject, iTween.Hash("rotation", Vector3.zero, "time", cameraMoveupTime, "easetype", iTween.EaseType.easeInOutQuart, "islocal", true));
        iTween.MoveTo(_camera.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutQuart, "time", cameraMoveupTime, "position", cameraOldPos, "islocal", true));

        // Stops coroutines on this component; the ending flag and input locks are then cleared by
        // hand.
        StopAllCoroutines();

        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;


        _isChangeCamera = false;
        _isHurt = false;
        hasDestroyFireball = 0;
        base.MRUpdate();
        base.Reset();
    }

    private void cameraChangeTest()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            CameraMoveUp(Camerapos_00);
        } else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            CameraMoveUp(Camerapos_01);
        } else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            CameraMoveUp(Camerapos_02);
        } else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            changeCamera();
        }
    }

    /// <summary>
    /// Unlike gameOver, this snaps the camera straight back to its resting pose instead of tweening
    /// it.
    /// </summary>
    public override void Reset()
    {
        for (int i = 0; i < _fireNum; i++)
        {
            if (_firestorm[i] != null)
            {
                MRFireStormController _controller = _firestorm[i].GetComponent<MRFireStormController>();
                _controller.MRReset();
            }
        }
        iTween.Stop(_camera.gameObject);
        _camera.localPosition = cameraOldPos;
        _camera.localEulerAngles = Vector3.zero;

        StopAllCoroutines();

        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;


        _isChangeCamera = false;
        _isHurt = false;
        hasDestroyFireball = 0;

        base.MRUpdate();
        base.Reset();

        StopAllCoroutines();
    }

    /// <summary>
    /// Calls only the base Reset, so fireballs and camera are left as they are; it then flags that
    /// the next skill may run and asks the manager for it.
    /// </summary>
    public override void skillFnish()
    {
        skillUser.doSkillFinish(skillType);

        base.Reset();

        canNextSkill = true;
        skillMgr.nextSkill();
    }

    public override void excute()
    {
        base.excute();
    }

    public override void doLogic()
    {
        base.doLogic();

        startSpawning();
    }

    /// <summary>
    /// Handles fireball i, then schedules index i + 1 through a zero-delay timer; past the last
    /// index it starts the spit chain and queues the camera lift 1.1 s later.
    /// </summary>
    void startSpawning(int i = 0)
    {
        if (i < _fireNum)
        {
            if (_firestorm[i] == null)
            {
                _firestorm[i] = Instantiate(_fireRes) as GameObject;
            }
            // The holder is re-parented under the runner and zeroed on each step, so every
            // fireball's local position is measured from the runner.
            _monsterPos.transform.parent = MRScene.Instance.GetMainRunnerController().transform;
            _monsterPos.transform.localPosition = Vector3.zero;
            _monsterPos.transform.localRotation = Quaternion.identity;
            _monsterPos.transform.localScale = Vector3.one;
            _firestorm[i].transform.parent = _monsterPos.transform;
            // Sideways moves and forward barging stay locked until Cancontrol, gameOver or Reset
            // clears them.
            MRScene.Instance.GetMainRunnerController().DisableMoveLeft = true;
            MRScene.Instance.GetMainRunnerController().DisableMoveRight = true;
            MRScene.Instance.GetMainRunnerController().DisableBargeFront = true;
            int _xNum = 0;
            // Draws lanes from 0 to 6 until it finds one that is not in xNum yet, then keeps it.
            while (xNum.Count <= _fireNum)
            {
                _xNum = (int)(UnityEngine.Random.value * 7);
                if (xNum.Contains(_xNum))
                {
                    continue;
                }
                xNum.Add(_xNum);
                break;
            }
            MRTrackLine TrackLine = MRScene.Instance.GetMainRunnerController().Runner.TrackLine;
            // Converts the absolute lane into an offset from the runner's lane; for example lane 4
            // with the runner on track 2 gives 2, so the target x is two track widths to the side.
            int i_xNum = _xNum - TrackLine.trackId;
            fireballMovePos[i] = new Vector3(MRScene.Instance.TrackWidth * i_xNum, fireballPos.y, fireballPos.z);
            _firestorm[i].transform.localPosition = fireballPos;
            // The world position is set after the local one, so each fireball actually starts at
            // the boss head.
            _firestorm[i].transform.position = bossMouse.transform.position;

            MRFireStormController _controller = _firestorm[i].GetComponent<MRFireStormController>();
            if (_controller == null)
            {
                _controller = _firestorm[i].AddComponent<MRFireStormController>();
            }
            // Only the first fireball may be flagged for the tap effect, and only if its
            // controller does not already have ControlTap set.
            if (i == 0 && !_controller.ControlTap)
            {
                _controller.NeedTapEffect = true;
            }
            // Each later fireball gets one more second of travel time: 3 s for index 0 up to 8 s
            // for index 5.
            _controller.StartNow(this.transform, fireballMoveTime + i, _skillRate);

            MRTimerEvent.SetTimer(this, 0.0f, delegate() { startSpawning(i + 1); });
        }
        else
        {
            continueSpit(0);
            MRTimerEvent.SetTimer(this, 1.1f, delegate() { CameraMoveUp(); });
        }
    }

    /// <summary>
    /// Sends fireball j on a linear local move and schedules the next one 0.1 s later, so the six
    /// launches are staggered.
    /// </summary>
    void continueSpit(int j = 0)
    {
        if (j < _fireNum)
        {
            Vector3 tempVec = fireballMovePos[j];
            // Random sideways spread between -20 and 20, added to x; for example a lane x of 3
            // with a spread of 5 sends the fireball to (8, 13, 3).
            float tempZ = UnityEngine.Random.value * 40 - 20f;
            iTween.MoveTo(_firestorm[j], iTween.Hash(
                "easeType", iTween.EaseType.linear,
                "time", fireSpitTime,
                "position", new Vector3(tempVec.x + tempZ, tempVec.y + 10, tempVec.z + 8),
                "islocal", true
                ));
            MRTimerEvent.SetTimer(this, 0.1f, delegate() { continueSpit(j + 1); });
        }
    }

    void CameraMoveUp()
    {
        MoveToMiddleTrack();
        // The current rotation is saved here so changeCamera can rotate back to it later.
        cameraOldRot = _camera.localEulerAngles;
        Vector3 temp = Camerapos_01.transform.localEulerAngles;
        iTween.MoveTo(_camera.gameObject, iTween.Hash(
            "easeType", iTween.EaseType.easeInOutQuart,
            "time", cameraMoveupTime,
            "position", Camerapos_01.transform.localPosition,
            "islocal", true
        ));
        iTween.RotateTo(_camera.gameObject, iTween.Hash(
            "rotation", temp,
            "time", cameraMoveupTime,
            "easetype", iTween.EaseType.easeInOutQuart,
            "islocal", true
            ));
        // Clearing the picked lanes lets the next cast draw six fresh ones.
        xNum.Clear();
    }

    void MoveToMiddleTrack()
    {
        // Runners on tracks above or below 2 are sent to track 2 with a jump and a sound; the last
        // Move argument is true when the runner starts above 2 and false when it starts below. A
        // runner already on track 2 is left alone.
        if (_mainRunnerController.Runner.TrackLine.trackId > 2)
        {
            _mainRunnerController.Runner.Move(_targetTrackLine, _mainRunnerController.RunnerMoveSpeed, _scene.TrackWidth, true);
            _mainRunnerController.ChangeState(MRRunnerState.RS_Jump);
            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, _scene.MainCamera.gameObject);
        }
        else if (_mainRunnerController.Runner.TrackLine.trackId < 2)
        {
            _mainRunnerController.Runner.Move(_targetTrackLine, _mainRunnerController.RunnerMoveSpeed, _scene.TrackWidth, false);
            _mainRunnerController.ChangeState(MRRunnerState.RS_Jump);
            MRAudioManager.Instance.playSound(SoundType.Sound_Level_Move, _scene.MainCamera.gameObject);
        }
    }


    void CameraMoveUp(GameObject obj)
    {
        Vector3 temp = obj.transform.localEulerAngles;
        iTween.MoveTo(_camera.gameObject, iTween.Hash(
            "easeType", iTween.EaseType.easeInOutQuart,
            "time", cameraMoveupTime,
            "position", obj.transform.localPosition,
            "islocal", true
        ));
        iTween.RotateTo(_camera.gameObject, iTween.Hash(
            "rotation", temp,
            "time", cameraMoveupTime,
            "easetype", iTween.EaseType.easeInOutQuart,
            "islocal", true
            ));
    }


    /// <summary>
    /// Tweens the camera back to the saved rotation and resting position, resets the counter, and
    /// hands control back through Cancontrol after the same tween time.
    /// </summary>
    public void changeCamera()
    {
        if (_isChangeCamera)
        {
            return;
        }
        hasDestroyFireball = 0;
        _isChangeCamera = true;
        iTween.RotateTo(_camera.gameObject, iTween.Hash(
            "rotation", cameraOldRot,
            "time", cameraMoveupTime,
            "easetype", iTween.EaseType.easeInOutQuart,
            "islocal", true
        ));
        iTween.MoveTo(_camera.gameObject, iTween.Hash(
            "easeType", iTween.EaseType.easeInOutQuart,
            "time", cameraMoveupTime,
            "position", cameraOldPos,
            "islocal", true
        ));
        MRTimerEvent.SetTimer(this, cameraMoveupTime, delegate() { Cancontrol(); });
    }

    /// <summary>
    /// Runs when the camera return finishes: it clears the cast flags, ends the skill and unlocks
    /// the runner's movement.
    /// </summary>
    void Cancontrol()
    {
        _isChangeCamera = false;
        _isHurt = false;
        skillFnish();


        MRScene.Instance.GetMainRunnerController().DisableMoveLeft = false;
        MRScene.Instance.GetMainRunnerController().DisableMoveRight = false;
        MRScene.Instance.GetMainRunnerController().DisableBargeFront = false;
    }

    public void endSkill()
    {
        // Places each of the six fireballs at the origin of its current parent.
        for (int i = 0; i < 6; i++)
        {
            _firestorm[i].transform.localPosition = Vector3.zero;
        }
    }
}
