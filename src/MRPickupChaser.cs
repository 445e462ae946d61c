/*
 * Runs a single collectible that slides along a track line, usually behind the main runner, either
 * placed directly on a line or lobbed onto it in an arc. GeneratePrefab builds a root object with
 * a child MRPickup, and MRStart binds that child. Spawn, SpawnWithCreate or Throw then choose a
 * line, register a runner–pickup pair with the scene and place the root by walking back along
 * spline segments from a source runner. ForwardStart arms Update, which advances the root each
 * frame and applies any lane change queued by handlePickupCollider. Update ends the chaser through
 * Reset or CleanUp when the line runs out or the lifespan expires.
 */
using System;
using UnityEngine;

public class MRPickupChaser : MRTriggerReactor
{
    /// <summary>
    /// Sideways speed, in units per second, used when handlePickupCollider shifts the chaser one
    /// lane; at a frame time of 0.02 it covers 0.04 units per frame.
    /// </summary>
    private const float MOVE_TRACK_SPEED = 2.0f;

    public GameObject core;
    public int trackId;
    public float oldSpeed;
    public bool isPush;

    /// <summary>
    /// Timing and peak of Throw's arc: core rises by _lobHeight over half of _lobTime and falls
    /// back over the other half, so with these values it takes 0.75 s up and 0.75 s down.
    /// </summary>
    private float _lobTime = 1.5f;
    private float _lobHeight = 5f;

    private float _minDistance = 8f; //chaser生成时和hero相隔的最小距离
    private float _maxDistance = 28f;//chaser生成时和hero相隔的最大距离

    /// <summary>
    /// Seconds the chaser lives after ForwardStart; Update counts this only while forward motion is
    /// armed, and Reset zeroes the counter.
    /// </summary>
    public float lifespan = 10.0f;
    public float speed = 20.0f;

    /// <summary>
    /// When false, expiry and Reset only hide the object instead of destroying it, so OnTriggered
    /// can spawn it again.
    /// </summary>
    public bool needCleanUp = true;

    private MRMoveUtility _utility;
    private MRTrackLine _track;
    private MRTrackSpline _spline;

    private MRPickup _pickup;
    private MRRunnerPickupPair _pair;

    private Animation pickupAnimation;

    private bool _startForward;

    private float _currentTime;

    /// <summary>
    /// Lane-change state written by Move and consumed by applyMove; a _moveSpeed of zero means no
    /// change is in progress.
    /// </summary>
    private float _moveSpeed;
    private float _moveLength;
    private float _moveLengthLeft;
    private bool _moveToLeft;
    private MRTrackLine _moveToLine;
    private bool _isMoving;

    /// <summary>
    /// Z of the point on this chaser's spline that lies totalDistance behind the source in Throw;
    /// only the z component is kept.
    /// </summary>
    private float _targetPickupPosZ;
    private float _flyDistance;

    public MRPickup Pickup
    {
        get
        {
            return _pickup;
        }
    }

    public MRMoveUtility MoveUtility
    {
        get
        {
            return _utility;
        }
    }

    public MRRunnerPickupPair Pair
    {
        get
        {
            return _pair;
        }
        set
        {
            _pair = value;
        }
    }

    public bool Enabled
    {
        get
        {
            return _pickup.Enabled;
        }
    }

    public bool isMoving
    {
        get
        {
            return _isMoving;
        }
    }

    public float TargetPickupPosZ
    {
        get
        {
            return _targetPickupPosZ;
        }
    }

    /// <summary>
    /// Creates a root named after the type under the scene's parent, with a child "Pickup" holding
    /// an MRPickup of that type, and adds the pickup to the scene's Pickups list if it is not
    /// already there. core points at the child, which Throw animates vertically.
    /// </summary>
    public static MRPickupChaser GeneratePrefab(Transform trans,StageObjectType type)
    {
        GameObject obj = new GameObject("PickupChaser_" + type.ToString());
        obj.transform.parent = MRScene.Instance.transform.parent;
        obj.transform.position = trans.position;

        GameObject objPickup = new GameObject("Pickup");
        objPickup.transform.parent = obj.transform;
        objPickup.transform.position = obj.transform.position;

        MRPickup p = objPickup.AddComponent<MRPickup>();
        p.pickupType = type;

        if (!MRScene.Instance.Pickups.Contains(p))
        {
            MRScene.Instance.Pickups.Add(p);
        }

        MRPickupChaser chaser = obj.AddComponent<MRPickupChaser>();
        chaser.core = objPickup;

        return chaser;
    }

    /// <summary>
    /// Binds the child MRPickup and parks the root 100 units below its parent until a spawn method
    /// places it; Spawn relies on this binding, while SpawnWithCreate and Throw bind the pickup
    /// themselves.
    /// </summary>
    public void MRStart()
    {
        _pickup = GetComponentInChildren<MRPickup>();
        _pickup.MRStart();

        transform.localPosition = new Vector3(0f, -100f, 0f);
    }

    /// <summary>
    /// Places the chaser 30 track units behind the source (the main runner when null) on targetLine
    /// or a random line. It pairs the chaser with the main runner controller so it can be
    /// collected, adds it to the scene's PickupChaser list and starts it moving.
    /// </summary>
    public void Spawn(MRRunner source = null, MRTrackLine targetLine = null)  
    {
        if (targetLine == null)
        {
            if (MRScene.Instance.GetTrackLine(0) != null && MRScene.Instance.GetTrackLine(4) != null)
            {
                trackId = UnityEngine.Random.Range(0, 4);
            }
            else
            {
                trackId = UnityEngine.Random.Range(1, 3);
            }

            _track = MRScene.Instance.GetTrackLine(trackId);
        }
        else
        {
            trackId = targetLine.trackId;
            _track = targetLine;
        }

        _spline = _track.TrackSpline;

        MRRunnerController controller = MRScene.Instance.GetMainRunnerController();

        _pair = new MRRunnerPickupPair(controller, _pickup);
        MRScene.Instance.RunnerPickupPairs.Add(_pair);

        if (source == null)
        {
            source = controller.Runner;
        }

        MRTrackLine sourceLine = source.TrackLine;
        MRMoveUtility sourceUtility = source.MoveUtility;

        int sourceIndex = sourceUtility.splineIndex;
        float distance = 30.0f;
        float sourceLength = sourceUtility.forwardLength;
        float subLength = 0.0f;

        // Walks back segment by segment until 30 units are covered or segment 0 is reached.
        // Example: a forwardLength of 10 with earlier segments of 15 and 12 gives 25 after one
        // step and 37 after two, so the loop stops two segments back.
        while (sourceLength < distance && sourceIndex > 0)
        {
            sourceIndex--;
            subLength = sourceLine.TrackSpline.GetSubLength(sourceIndex);
            sourceLength += subLength;
        }

        // Offset into the reached segment: 37 - 30 = 7 in the example. If segment 0 is reached
        // first, the total stays below 30 and the offset is negative, which places the chaser
        // before that segment's start point.
        subLength = sourceLength - distance;

        _utility = new MRMoveUtility(transform, new Vector3(trackId * 2 - 4, 0f, 0f), trackId);

        // Segment lengths were measured on the source runner's line, but the point and orientation
        // are taken from the chaser's own spline at the same index.
        Vector3 sourcePoint = _spline.GetPosition(sourceIndex);
        Quaternion quat = _spline.GetOrientation(sourceIndex);

        transform.position = quat * (subLength * Vector3.forward) + sourcePoint;
        _utility.SetTrackPosition(trackId);
        _utility.forwardLength = subLength;
        _utility.splineIndex = sourceIndex;

        MRScene.Instance.PickupChaser.Add(this);

        ForwardStart();
    }

    //从生成开始 指定偏移距离操作
    public void SpawnWithCreate(MRRunner source = null, MRTrackLine targetLine = null, float offset = 30.0f)
    {
        // Places the chaser the same way as Spawn but with a caller-chosen offset instead of the
        // fixed 30. It also binds the child pickup itself, asks it to create its view, and does
        // not add the chaser to the scene's PickupChaser list.
        if (targetLine == null)
        {
            if (MRScene.Instance.GetTrackLine(0) != null && MRScene.Instance.GetTrackLine(4) != null)
            {
                trackId = UnityEngine.Random.Range(0, 4);
            }
            else
            {
                trackId = UnityEngine.Random.Range(1, 3);
            }

            _track = MRScene.Instance.GetTrackLine(trackId);
        }
        else
        {
            trackId = targetLine.trackId;
            _track = targetLine;
        }

        _spline = _track.TrackSpline;

        _pickup = GetComponentInChildren<MRPickup>();

        _pickup.createViewInObjectZone();

        MRRunnerController controller = MRScene.Instance.GetMainRunnerController();
        _pair = new MRRunnerPickupPair(controller, _pickup);
        MRScene.Instance.RunnerPickupPairs.Add(_pair);

        if (source == null)
        {
            source = controller.Runner;
        }

        MRTrackLine sourceLine = source.TrackLine;
        MRMoveUtility sourceUtility = source.MoveUtility;

        int sourceIndex = sourceUtility.splineIndex;
        float sourceLength = sourceUtility.forwardLength;
        float subLength = 0.0f;

        while (sourceLength < offset && sourceIndex > 0)
        {
            sourceIndex--;
            subLength = sourceLine.TrackSpline.GetSubLength(sourceIndex);
            sourceLength += subLength;
        }

        subLength = sourceLength - offset;

        _utility = new MRMoveUtility(transform, new Vector3(trackId * 2 - 4, 0f, 0f), trackId);

        Vector3 sourcePoint = _spline.GetPosition(sourceIndex) + new Vector3(0f, 0.0f, 0.0f);
        Quaternion quat = _spline.GetOrientation(sourceIndex);

        _utility.transform.position = quat * (subLength * Vector3.forward) + sourcePoint;
        _utility.SetTrackPosition(trackId);
        _utility.forwardLength = subLength;
        _utility.splineIndex = sourceIndex;

        ForwardStart();
    }

    //磁力飞行道具  ->  飞行方式：抛物线飘。如果需要换方式的话，注意animation中也质量的东西。
    public void Throw(MRRunner source = null, MRTrackLine targetLine = null, float distance = 0f, Transform birth = null)
    {
        // Lobs the pickup from the source, or from birth when given, onto a random point 8 to 28
        // track units behind it. The pair goes to ExtraPickupPairs and stays disabled during the
        // flight; when the flight ends, iTween's oncomplete calls ForwardStart, which enables the
        // pair and starts forward motion.
        if (targetLine == null)
        {
            if (MRScene.Instance.GetTrackLine(0) != null 
                && MRScene.Instance.GetTrackLine(4) != null)
            {
                trackId = UnityEngine.Random.Range(0, 4);
            }
            else
            {
                trackId = UnityEngine.Random.Range(1, 3);
            }

            _track = MRScene.Instance.GetTrackLine(trackId);
        }
        else
        {
            trackId = targetLine.trackId;
            _track = targetLine;
        }

        _spline = _track.TrackSpline;

        _pickup = GetComponentInChildren<MRPickup>();

        _pickup.createViewInObjectZone();

        MRRunnerController controller = MRScene.Instance.GetMainRunnerController();
        _pair = new MRRunnerPickupPair(controller, _pickup);
        MRScene.Instance.ExtraPickupPairs.Add(_pair);

        if (source == null)
        {
            source = controller.Runner;
        }

        MRTrackLine sourceLine = source.TrackLine;
        MRMoveUtility sourceUtility = source.MoveUtility;
        // For these NPC types, the spline index and forward length come from MoveUtilityFlyFish,
        // while moveLength below is still read from MoveUtility.
        if (source != controller.Runner)
        {
            if (source.GetNpcController().type == StageObjectType.NPC_Cross
                || source.GetNpcController().type == StageObjectType.Npc_Fly_Fish
				|| source.GetNpcController().type == StageObjectType.Npc_Wood_Barrel)
			{
				sourceUtility = source.MoveUtilityFlyFish;
			}           
        }
            

        int sourceIndex = sourceUtility.splineIndex;
        //range 必须为float，否则，Random结果不准确。
        float totalDistance = UnityEngine.Random.Range(_minDistance, _maxDistance);
        // Capped at the source's moveLength so the landing length is never below zero; for
        // example, a source at moveLength 12 with a roll of 20 lands at length 0.
        if (totalDistance > source.MoveUtility.moveLength)
        {
            totalDistance = source.MoveUtility.moveLength;
        }
        float sourceLength = sourceUtility.forwardLength;
        float subLength = 0.0f;

        // Unlike Spawn, the index is decremented before it is checked. Running past segment 0
        // clamps the index to 0 and stops, which can leave sourceLength below totalDistance.
        while (sourceLength < totalDistance)
        {
            sourceIndex--;
            if (sourceIndex < 0)
            {
                sourceIndex = 0;

                break;
            }

            subLength = sourceLine.TrackSpline.GetSubLength(sourceIndex);
            sourceLength += subLength;
        }

        subLength = sourceLength - totalDistance;

        Vector3 float_Center = Vector3.zero;

        _utility = new MRMoveUtility(transform, new Vector3(trackId * 2 - 4, 0f, 0f), trackId);

        Quaternion quat = _spline.GetOrientation(sourceIndex);
        Vector3 sourcePoint = _spline.GetPosition(sourceIndex) + new Vector3(0f, 0.0f, 0.0f);
        // float_Center is a landing estimate taken from the spline; only its z is kept, as
        // TargetPickupPosZ.
        float_Center = quat * (subLength * Vector3.forward) + sourcePoint;

        // The flight starts at the current position of the source or of birth, not at the computed
        // landing point.
        if (birth == null)
        {
            _utility.moveLogic.CurMoveTrack.position = source.transform.position;
        }
        else
        {
            _utility.moveLogic.CurMoveTrack.position = birth.position;
        }
        _utility.forwardLength = subLength;
        _utility.splineIndex = sourceIndex;

        // Track length at which the chaser lands, clamped to zero. It is derived from the source's
        // moveLength because subLength is only an offset within one segment.
        _utility.moveLength = source.MoveUtility.moveLength - totalDistance; //不可以用subLength
        if (_utility.moveLength < 0)
        {
            _utility.moveLength = 0;
        }

        _targetPickupPosZ = float_Center.z;
        Vector3 height = new Vector3(0.0f, 0.0f, distance);
        Vector3 activeTargetTrack = Vector3.zero;
        // World position for that length on this chaser's line; the root later flies to this point
        // shifted back by distance along z.
        activeTargetTrack = MRHelper.getTrackPositionByLength(trackId, 0, (source.MoveUtility.moveLength - totalDistance) > 0 ? (source.MoveUtility.moveLength - totalDistance) : 0);
        // The pickup is visible and active, but the pair stays disabled so the runner cannot
        // collect it in mid-air.
        _pickup.Enabled = true;
        _pair.enabled = false;

        // Two stacked vertical tweens on core: it rises with easeOutQuad, then after a half-time
        // delay falls by the same amount with easeInCubic, so core ends at its starting local
        // height.
        iTween.MoveBy(core, iTween.Hash("y", _lobHeight , "time", _lobTime / 2.0f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.MoveBy(core, iTween.Hash("y", -_lobHeight, "time", _lobTime / 2.0f, "delay", _lobTime / 2.0f, "easeType", iTween.EaseType.easeInCubic));
        // The root moves linearly over the whole lob time, so the ground travel and the vertical
        // arc finish together; oncomplete then calls ForwardStart by name on this object.
        iTween.MoveTo(gameObject, iTween.Hash("position", (activeTargetTrack - height), "time", _lobTime, "easeType", iTween.EaseType.linear, "oncomplete", "ForwardStart"));

        // The animation is stopped for the flight and restarted by ForwardStart.
        pickupAnimation = gameObject.GetComponentInChildren<Animation>();
        if (pickupAnimation != null)
        {
            pickupAnimation.Stop();
        }

        MRAudioManager.Instance.playSound(SoundType.Sound_Level_Coins_Drop, MRScene.Instance.MainCamera.gameObject);
    }

    /// <summary>
    /// Stops forward motion, disables the pickup and the pair, and clears the lifetime counter. It
    /// then either destroys the chaser after 0.5 s or hides it for reuse, depending on needCleanUp.
    /// </summary>
    public void Reset()
    {
        _startForward = false;

        _pickup.Enabled = false;
        _pair.enabled = false;

        _currentTime = 0.0f;
        _flyDistance = 0;

        _pickup.Reset();

        if (needCleanUp)
        {
            MRTimerEvent.SetTimer(this, 0.5f, delegate
            {
                CleanUp();
            });
        }else
        {
            MRHelper.MRHideController(gameObject);
        }
    }

    /// <summary>
    /// Arms forward motion in Update and makes the pickup collectable; oldSpeed records the speed
    /// at this moment so EndPushSpeed can return to it.
    /// </summary>
    public void ForwardStart()
    {
        oldSpeed = speed;

        _startForward = true;

        _pickup.Enabled = true;
        _pair.enabled = true;

        if (pickupAnimation != null)
        {
            pickupAnimation.Stop();
            pickupAnimation.Play();
        }
    }

    /// <summary>
    /// Shows the object again and re-spawns it behind the main runner on the line of its current
    /// trackId.
    /// </summary>
    public override void OnTriggered()
    {
        MRHelper.MRShowController(gameObject);

        MRTrackLine t = MRScene.Instance.GetTrackLine(trackId);
        Spawn(null, t);
    }

    /// <summary>
    /// Lets the pickup handle its return, removes the pair from RunnerPickupPairs and this chaser
    /// from the PickupChaser list, then destroys the root together with its child.
    /// </summary>
    public void CleanUp()
    {
        _pickup.checkNeedRebackToZone();
        MRScene.Instance.RunnerPickupPairs.Remove(_pair);
        MRScene.Instance.PickupChaser.Remove(this);

        Destroy(gameObject);
    }

    /// <summary>
    /// Raises speed to at least 40 and never lowers it.
    /// </summary>
    public void JumpSpeedUp()
    {
        if (speed < 40.0f)
        {
            speed = 40.0f;
        }
    }

    /// <summary>
    /// Raises speed to at least pushSpeed and marks the push. EndPushSpeed goes back to oldSpeed,
    /// which also undoes any JumpSpeedUp made since ForwardStart.
    /// </summary>
    public void PushSpeedUp(float pushSpeed)
    {
        isPush = true;
        if (speed < pushSpeed)
        {
            speed = pushSpeed;
        }
    }

    public void EndPushSpeed()
    {
        isPush = false;
        speed = oldSpeed;
    }

    /// <summary>
    /// Per-frame driver that does nothing while the game is paused or before ForwardStart. Once the
    /// pickup is caught the chaser stops moving, but its lifespan keeps counting.
    /// </summary>
    private void Update()
    {
        if (MRScene.Instance != null && MRScene.Instance.GamePause)
        {
            return;
        }

        if (_startForward && _utility != null)
        {
            if (!_pickup.IsCatched)
            {
                // If a step of speed * deltaTime would leave the line, the chaser is reset
                // instead; at speed 20 and 0.02 s, for example, the step is 0.4 units.
                if (MRHelper.CheckForwardInLine(_utility, _spline, speed * Time.deltaTime))
                {
                    //ForwardInTrackLine是按样条线逐段走完后，对下段样条线赋予初始值。
                    MRHelper.ForwardInTrackLine(_utility, _track, speed * Time.deltaTime);
                    applyMove();
                }
                else
                {
                    Reset();
                }
            }

            // Fires only once, because after _currentTime reaches lifespan the guard stays false
            // until Reset zeroes it. Reset also clears _startForward, so a chaser that reached the
            // end of its line stops counting as well.
            if (_currentTime < lifespan)
            {
                _currentTime += Time.deltaTime;
                if (_currentTime >= lifespan)
                {
                    if (needCleanUp)
                    {
                        CleanUp();
                    }
                    else
                    {
                        MRHelper.MRHideController(gameObject);
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Advances a lane change queued by Move, if there is one; MoveInTrackLine receives the
    /// sideways distance covered so far between the current line and the target line.
    /// </summary>
    private void applyMove()
    {
        float dis = 0.0f;
        // Each frame of a lane change first steps back 1.0 to 1.2 times this frame's forward step,
        // so the chaser roughly holds or slightly loses ground along the track while it shifts
        // sideways.
        if (_moveSpeed != 0.0f)
        {
            //  这段代码官方原先的逻辑是：做水平移动的时候，碰到了线段的末端，特意回退后向前移动。但是对于道具这个移动来说，发生的情况较多，略去。
            MRHelper.ForwardInTrackLine(_utility, _track, -1.0f * UnityEngine.Random.Range(1.0f, 1.2f) * speed * Time.deltaTime);

            dis = _moveSpeed * Time.deltaTime;

            // The last step is clamped to what remains, then the target line becomes the current
            // line and all move state is cleared; for example, with 0.03 left and dis at 0.04, the
            // chaser moves 0.03 and the change ends.
            if (_moveLengthLeft < dis)
            {
                dis = _moveLengthLeft;
                _moveLengthLeft = 0.0f;
                _moveSpeed = 0.0f;
                _track = _moveToLine;
                _spline = _track.TrackSpline;
                _moveToLine = null;
                _isMoving = false;
            }
            else
            {
                _moveLengthLeft -= dis;
            }

            // On the final frame _moveToLine is already null and _track is the new line, with
            // progress equal to the full _moveLength.
            MRHelper.MoveInTrackLine(_utility, _track, _moveToLine, _moveLength - _moveLengthLeft);
        }

    }

    /// <summary>
    /// Queues a lane change by storing state only; applyMove carries it out frame by frame while
    /// Update keeps the chaser moving forward.
    /// </summary>
    private void Move(MRTrackLine targetLine, float moveSpeed, float length, bool toLeft)
    {
        _moveSpeed = moveSpeed;
        _moveLength = length;
        _moveLengthLeft = length;
        _moveToLeft = toLeft;
        _moveToLine = targetLine;
        _isMoving = true;
    }

    //平行移动
    public void handlePickupCollider()
    {
        // Shifts the chaser one lane in a random direction, and uses the other side when the
        // chosen neighbouring line does not exist.
        MRTrackLine moveToLine;

        bool toLeft = false;

        if (_track != null)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                moveToLine = MRScene.Instance.GetLeftLine(_track);
                toLeft = true;
                if (moveToLine == null)
                {
                    moveToLine = MRScene.Instance.GetRightLine(_track);
                    toLeft = false;
                }
            }
            else
            {
                moveToLine = MRScene.Instance.GetRightLine(_track);
                toLeft = false;
                if (moveToLine == null)
                {
                    moveToLine = MRScene.Instance.GetLeftLine(_track);
                    toLeft = true;
                }
            }
            // trackId switches to the target line at once, before the sideways move has finished.
            trackId = moveToLine.trackId;
            // Covers one TrackWidth at MOVE_TRACK_SPEED.
            Move(moveToLine, MRPickupChaser.MOVE_TRACK_SPEED, MRScene.Instance.TrackWidth, toLeft);
        }
    }
}
