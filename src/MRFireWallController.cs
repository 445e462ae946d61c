/*
 * Moves a fire wall along a track line through an MRRunner, following the same lifecycle as the
 * fire ball controller. MRStart loads the effect named by objectRes, or the default wall,
 * instantiates it as a child, caches the runner and collider, then calls Reset to park it at y =
 * -100. StartNow places the runner _forwardLength along its track line and fixes its speed from
 * rate. MRUpdate reapplies that speed and, while a positive countdown is set, deactivates the
 * runner when it expires. Trigger contact goes through CollidedWithTrigger, which invokes
 * handFireBallHitted whenever a listener is attached, whether or not the wall is running.
 */
using UnityEngine;
using CALVINEX;

public class MRFireWallController : MRSkillController
{
		public int trackId;
		public int id;
		public string objectRes;
        public float speed;
		BoxCollider box;
		MRScene _scene;
		MRRunner _runner;

		bool _running;

        float _forwardLength;

        /// <summary>
        /// Countdown in seconds; the branch in MRUpdate runs only while this is positive.
        /// </summary>
        float _dispearTime = 0;

		MRFireWallTriggerPair _pair;

		public StageObjectType type;
		StageObjectInfo _info;
	    private Bounds _bound;

	    public Bounds fireballBounds
        {
            get
            {
                _tempFireBallBounds.center = transform.position;
                _tempFireBallBounds.size = box.bounds.size;
                return _tempFireBallBounds;
            }
        }


        public HandFireBallHitted handFireBallHitted;

        bool _hurtFromLeft;

        Bounds _tempFireBallBounds = new Bounds();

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

		public override void MRStart()
		{
			
			GameObject goPrefab;
		    // An empty or null objectRes selects the default fire wall effect.
		    if (!string.IsNullOrEmpty(objectRes))
		    {
		        goPrefab = Singleton<MRAssetManager>.Instance.Load(objectRes) as GameObject;
		    }
		    else
		    {
		        goPrefab = Singleton<MRAssetManager>.Instance.Load("GO_VFX_FireWall") as GameObject;
		    }
            // A named effect that fails to load falls back to the default fire wall.
            if (goPrefab == null)
            {
		        goPrefab = Singleton<MRAssetManager>.Instance.Load("GO_VFX_FireWall") as GameObject;
            }
            var go = GameObject.Instantiate(goPrefab) as GameObject;
            go.transform.parent = this.transform;
		    
			_runner = GetComponent<MRRunner>();
			
			
			box = GetComponentInChildren<BoxCollider>();

			_scene = MRScene.Instance;
			_forwardLength = 0;

			// Reset reads _runner and _scene, so it must run after both are assigned.
			Reset();
		}

	    public void CollidedWithTrigger(MRFireWallTriggerPair pair)
	    {
	        _pair = pair;
	        if (handFireBallHitted != null)
	        {
	            handFireBallHitted();
	        }
	    }

		public void Reset()
		{
		    _runner.gameObject.SetActive(true);
			_runner.Reset(_scene.GetTrackLine(trackId));
			_running = false;
			gameObject.transform.position = new Vector3(0,-100,0);
			_dispearTime = 0;

		    if (_pair != null)
			{
			    // Re-enables the trigger pair recorded by the last collision so it can report
			    // again.
			    _pair.enabled = true;
			    _pair = null;
			}

		}

		public void StartNow(float rate = 1.0f)
		{
		    // Calls while already running are ignored until Reset or the countdown clears
		    // _running.
		    if (_running)
		    {
		        return;
		    }

			_runner.Reset(_scene.GetTrackLine(trackId));
			_runner.ForwardInTrackLine(
				_runner.MoveUtility, _runner.TrackLine,
				_forwardLength > 0 ?
				_forwardLength : 0);
			// Speed scales by 2 - rate: speed 8 with rate 1.25 gives 6, and rate 2 gives 0.
			_runner.Speed = speed * (2.0f - rate);
			_runner.MinSpeed = _runner.MaxSpeed = speed * (2.0f - rate);
			_running = true;
			_runner.ApplySpeed();
			
		}

		public override void MRUpdate()
		{
			if(_running)
			{
				if(_runner)
				{
					_runner.ApplySpeed();
				}
				if(_dispearTime > 0)
				{
					_dispearTime -= Time.deltaTime;
					if(_dispearTime <= 0)
					{
						_dispearTime = 0;
						// Unlike the fire ball, expiry hides the runner object rather than parking
						// the wall; the next Reset reactivates it.
						_runner.gameObject.SetActive(false);
						_running = false; 
					}
				}
			}
		}
}
