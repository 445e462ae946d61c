/*
 * Drives a fire ball that travels along a track line through an MRRunner on the same object.
 * MRStart instantiates the effect prefab as a child and caches the runner, child collider,
 * particles and main runner controller. It then subscribes onFireBallHitted to the hit delegate
 * and calls Reset to park the ball. StartNow places the runner _forwardLength along its track
 * line, sets its speed from rate and starts the particles. MRUpdate keeps applying the speed and
 * counts down the lifetime, resetting when it runs out. Trigger contact arrives through
 * CollidedWithTrigger, and in the JumpHit state a hit pushes the main player into a neighbouring
 * free lane.
 */
using System;
using UnityEngine;
using CALVINEX;

public delegate void HandFireBallHitted();

public class MRFireBallController : MRSkillController
{
		public int trackId;
		public int id;
		public float speed;
		MRScene _scene;
		MRRunner _runner;

		bool _running;

		float _forwardLength;

        GameObject _fireRes;

        [SerializeField]
        private FireBallState _state;

        public GameObject FireRes
        {
            set { _fireRes = value; }
        }

        public FireBallState State
        {
            get { return _state; }
            set { _state = value; }
        }
        MRFireBallTriggerPair _pair;
		BoxCollider box;
		public StageObjectType type;
		StageObjectInfo _info;
        /// <summary>
        /// Configured lifetime in seconds, set through DisappearTime and copied into _dispearTime
        /// on every Reset.
        /// </summary>
        float DispearTime = 3f;
        public Bounds fireballBounds
        {
            get
            {
                // Bounds is a struct, so callers get a copy centred on the ball, sized by the
                // child collider's world bounds; box is only set once MRStart has run.
                _tempFireBallBounds.center = transform.position;
                _tempFireBallBounds.size = box.bounds.size;
                return _tempFireBallBounds;
            }
        }

        /// <summary>
        /// Running countdown in seconds, decremented by MRUpdate while the ball runs.
        /// </summary>
        float _dispearTime = 3;
        private ParticleSystem[] _fireParticle;
        MRRunnerController _mainRunnerController;

        Bounds _tempFireBallBounds = new Bounds();

        public HandFireBallHitted handFireBallHitted;

        bool _hurtFromLeft;

		public MRRunner Runner
        {
            get
            {
                return _runner;
            }
            set
            {
                _runner = value;
            }
        }

		public bool IsRunning
		{
			get
			{
				return _running;
			}
		}

		public float ForwardLength
		{
			get
			{
				return _forwardLength;
			}
			set
			{
				_forwardLength = value;
			}
		}

        public float DisappearTime { set { DispearTime = value; } }

        public override void MRStart()
		{
		    if (_fireRes == null)
		    {
                // Fallback effect used when nothing was assigned through FireRes before MRStart.
                _fireRes = Singleton<MRAssetManager>.Instance.Load("Boss01_FireBall_Big") as GameObject;
		    }
		    
			var go = GameObject.Instantiate(_fireRes) as GameObject;
		    go.transform.parent = this.transform;
		    if (_state == FireBallState.JumpHit)
		    {
		        // The jump-hit variant lifts its effect 2 units above the moving object.
		        go.transform.localPosition = Vector3.up*2f;
		    }
			_runner = GetComponent<MRRunner>();
			
			
			box = GetComponentInChildren<BoxCollider>();
			
			_scene = MRScene.Instance;
			_forwardLength = 0;

		    _fireParticle = this.gameObject.GetComponentsInChildren<ParticleSystem>();

		    _mainRunnerController = MRScene.Instance.GetMainRunnerController();

		    // Adds the explosion and lane-push handler; other listeners may also be attached to
		    // the public delegate.
		    handFireBallHitted += onFireBallHitted;

			// Reset reads _runner, _scene and _fireParticle, so it has to stay after they are
			// assigned.
			Reset();
		}

	    public void CollidedWithTrigger(MRFireBallTriggerPair pair)
	    {
	        // The pair is stored even when the hit is ignored, so the next Reset re-enables it.
	        _pair = pair;
	        // Hits on a parked ball, or while the runner object is inactive, raise nothing.
	        if (handFireBallHitted != null && IsRunning && _runner.gameObject.activeSelf)
	        {
	            handFireBallHitted();
	        }
	    }

		public void Reset()
		{
		    _runner.gameObject.SetActive(true);
			// Puts the runner back at the start of its track line and moves the ball to y = -100,
			// out of play.
			_runner.Reset(_scene.GetTrackLine(trackId));
			_running = false;
			gameObject.transform.position = new Vector3(0,-100,0);

            _dispearTime = DispearTime;

		    // Re-enables the trigger pair recorded by the last collision and forgets it, so it can
		    // fire again.
		    if (_pair != null)
			{
			    _pair.enabled = true;
			    _pair = null;
			}

            foreach (ParticleSystem p in _fireParticle)
            {
                // Clear after Stop also removes particles still alive, so no trail remains at the
                // parked position.
                p.Stop();
                p.Clear();
            }

		}

        public void StartNow(float rate = 1.0f, float maxSpeed = 0, float deltaValue = 0)
		{
		    // Calls while already running are ignored; only Reset clears _running.
		    if (_running)
		    {
		        return;
		    }

			_runner.Reset(_scene.GetTrackLine(trackId));
            // Negative forward lengths are treated as 0, so the runner starts at the line's
            // beginning.
            _runner.ForwardInTrackLine(
                _runner.MoveUtility, _runner.TrackLine,
                _forwardLength > 0
                    ? _forwardLength
                    : 0);
            if (maxSpeed != 0)
            {
                // maxSpeed acts as a floor: with speed 10 and rate 1.5 the base is 10 × 0.5 = 5,
                // and maxSpeed 8 lifts it to 8.
                _runner.Speed = speed*(2.0f - rate) < maxSpeed ? maxSpeed : speed*(2.0f - rate);
                _runner.MinSpeed = _runner.MaxSpeed = speed*(2.0f - rate) < maxSpeed ? maxSpeed : speed*(2.0f - rate);
            }
            else if (deltaValue != 0)
            {
                // This branch changes only Speed, leaving MinSpeed and MaxSpeed as they were.
                _runner.Speed = speed + deltaValue;
            }
            else
            {
                // rate 1 keeps speed unchanged, rate 1.5 halves it, and rate 2 gives 0.
                _runner.Speed = speed*(2.0f - rate);
                _runner.MinSpeed = _runner.MaxSpeed = speed*(2.0f - rate);
            }
			_running = true;
			_runner.ApplySpeed();
			
		    foreach (ParticleSystem p in _fireParticle)
		    {
		        p.Play();
		    }
        }

		public override void MRUpdate()
		{
			if(_running)
			{
				if(_runner)
				{
					_runner.ApplySpeed();
				}

			    // Reset reloads the countdown from DispearTime, so a running ball is recycled
			    // every lifetime; a negative DispearTime disables the countdown.
			    if (_dispearTime >= 0)
			    {
                    _dispearTime -= Time.deltaTime;
                    if (_dispearTime <= 0f)
                    {
                        this.Reset();
                    }
			    }
			}
		}

	    void onFireBallHitted()
	    {
            _mainRunnerController.RunnerFX.PlayFireBallExplostion();
	        if (_state == FireBallState.JumpHit)
	        {
                toRandomTrack();
	        }
	    }

	    /// <summary>
	    /// Pushes the player one lane left or right, chosen at random, retrying while the lane is
	    /// missing or locked. The loop stops after 21 tries; if no free lane was found, the player
	    /// is not pushed. FireToLeft or FireToRight is called once, for the accepted lane only.
	    /// </summary>
	    void toRandomTrack()
        {
            MRTrackLine toTrack = null;
            int count = 0;
            int isLeft = 0;
            while (toTrack == null || toTrack.isLock)
            {
                count++;
                // The int overload excludes the upper bound, giving 0 for left or 1 for right.
                isLeft = UnityEngine.Random.Range(0, 2);
                if (isLeft == 0)
                {
                    toTrack = MRScene.Instance.GetLeftLine(Runner.TrackLine);
                }
                else
                {
                    toTrack = MRScene.Instance.GetRightLine(Runner.TrackLine);
                }
                if (count > 20)
                {
                    break;
                }
            }
            if (toTrack != null && !toTrack.isLock)
            {
                if (isLeft == 0)
                {
                    _mainRunnerController.FireToLeft(toTrack);
                }
                else
                {
                    _mainRunnerController.FireToRight(toTrack);
                }
            }
        }

}
