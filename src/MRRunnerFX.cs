/*
 * Plays, stops and places the particle and camera-overlay effects for one racer, driven by its
 * runner controller's state changes, scene race and slow-zone events and, for the main runner,
 * prepare-stage events. MRStart must run first: it picks the enabled MRRunnerController on the
 * parent object, looks up the named child effect objects, moves the camera overlays under the main
 * camera, clones the lane-change dust and blade-storm effects, subscribes every handler and ends
 * with Reset. Most effect groups are started through ResumePS and ended through StopPS, which
 * share the emission flag as their on/off marker. Update then polls the work that needs a timer or
 * an animator value: the attack-target highlight, the large-damage smoke, the dash-3 blur, the
 * dash and jump notifiers, the skill-ready blur and the start energy bar. Many fields are filled
 * only when the controller is the main runner, and the code that uses them sits behind
 * isMainRunner checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expects to sit on a child of the object that carries the MRRunnerController components, and
/// looks up its effect objects by fixed child names under its own transform.
/// </summary>
public class MRRunnerFX : MonoBehaviour
{
    /// <summary>
    /// Set in MRStart to the first enabled MRRunnerController on the parent object. Its
    /// isMainRunner flag decides which effect groups are looked up and which branches run for the
    /// rest of the component's life.
    /// </summary>
    private MRRunnerController _controller;
    /// <summary>
    /// Main runner only. It raises the prepare-state and prepare events handled below, and Update
    /// reads its countdown and bar values for the start energy bar.
    /// </summary>
    private MRPrepareGame _prepareGame;

    /// <summary>
    /// Taken from the scene. Its cullingMask is set to the default and ultra layers together,
    /// except during a huge barge, when it is set to the ultra layer alone.
    /// </summary>
    private Camera _mainSystemCamera;
	//----------------------------
	//Runner Particles
    private ParticleSystem[] _dashSmoke0;
    /// <summary>
    /// The three dash smoke groups line up with the dash levels: _dashSmoke0 with Dash1,
    /// _dashSmoke1 with Dash2 and _dashSmoke2 with Dash3 and Barge_Dash.
    /// </summary>
    private ParticleSystem[] _dashSmoke1;
    private ParticleSystem[] _dashSmoke2;
    /// <summary>
    /// Charge groups 1 to 3 follow the Prepare_DashSmall, Medium and Heavery states. Group 0 is
    /// only ever stopped. All four are filled only for the main runner.
    /// </summary>
    private ParticleSystem[] _dashCharge0;
    private ParticleSystem[] _dashCharge1;
    private ParticleSystem[] _dashCharge2;
    private ParticleSystem[] _dashCharge3;
    /// <summary>
    /// Release groups 0 to 2 play while the runner is in Dash1 to Dash3. Group 3 is only stopped,
    /// in StopAllRaceParticles.
    /// </summary>
    private ParticleSystem[] _dashChargeRelease0;
    private ParticleSystem[] _dashChargeRelease1;
    private ParticleSystem[] _dashChargeRelease2;
    private ParticleSystem[] _dashChargeRelease3;
    /// <summary>
    /// Background shown during a huge barge. MRStart puts its root object on the ultra layer so it
    /// stays visible when the camera culls everything else.
    /// </summary>
    private ParticleSystem[] _ultraAttackBck;

    /// <summary>
    /// Template for the lane-change dust. MRStart clones it four times into _changeLineDustList,
    /// and the template's own particles in _changeLineDust are only ever stopped.
    /// </summary>
    private GameObject _changeLineDustObj;
    private ParticleSystem[] _changeLineDust;
    private List<GameObject> _changeLineDustList;
    /// <summary>
    /// Holds the particle system of each clone, in the same order as _changeLineDustList. These are
    /// the entries StopAllRaceParticles stops.
    /// </summary>
    private List<ParticleSystem> _changeLineDustPar;

    /// <summary>
    /// Layer indices from LayerMask.NameToLayer. Each is shifted into a bit for Camera.cullingMask.
    /// </summary>
    private int _ultraLayer;
    private int _cameraDefaultLayer;

    /// <summary>
    /// Spark groups for barges of four strengths (Sml, Med, Lrg, Utr). The main runner aims them
    /// along the camera's left or right before playing them.
    /// </summary>
    private ParticleSystem[] _attackSparkSml;
    private ParticleSystem[] _attackSparkMed;
    private ParticleSystem[] _attackSparkLrg;
    private ParticleSystem[] _attackSparkUtr;
    /// <summary>
    /// Set to empty arrays for the main runner in MRStart. The coroutine PlayUtrEffect and the
    /// huge-barge exit path loop over them.
    /// </summary>
    private ParticleSystem[] _attackEffectUtrRight;
    private ParticleSystem[] _attackEffectUtrLeft;
    private ParticleSystem[] _attackEffectJump;

    /// <summary>
    /// Seconds between entering a barge state and starting its sparks, timed through MRTimerEvent.
    /// Huge barges start their sparks at once instead.
    /// </summary>
    [SerializeField] private float _attackDelayTime = 0.13f;
    /// <summary>
    /// The roots of the spark groups. Their rotation is changed with LookAt, which turns every
    /// child system along with it.
    /// </summary>
    private Transform _attackSparkSmlTrans;
    private Transform _attackSparkMedTrans;
    private Transform _attackSparkLrgTrans;
    private Transform _attackSparkUtrTrans;
    private Transform _attackJumpTrans;

    /// <summary>
    /// Each is moved to the point midway between the hurt runner and the runner that hit it before
    /// its particles play.
    /// </summary>
    private Transform _bargeCollisionTransform0;
    private Transform _bargeCollisionTransform1;
    private Transform _bargeCollisionTransform2;
    private Transform _bargeCollisionTransform3;
	private Transform _backCollisionTransform;
    private ParticleSystem[] _bargeCollision0;
    private ParticleSystem[] _bargeCollision1;
    private ParticleSystem[] _bargeCollision2;
    private ParticleSystem[] _bargeCollision3;
    private ParticleSystem[] _backCollision;

    private ParticleSystem[] _dash3CameraBlur;
    
    /// <summary>
    /// The right and left finish fireworks joined into one array, filled only for the main runner.
    /// </summary>
    private ParticleSystem[] _endingFireWork;
    private ParticleSystem[] _dashPrepare;
    private ParticleSystem[] _attackFront;
    private ParticleSystem[] _attackBehind;
    private ParticleSystem[] _reverseShot;
    private ParticleSystem[] _autoDash;
    /// <summary>
    /// Clone of the child PFX_BladeStorm_Large, placed under the controller's parent. SetBladeStorm
    /// toggles it against _bladeStormLargeObj.
    /// </summary>
    private GameObject _bladeStormObj;
    private ParticleSystem[] _bladeStorm;
    /// <summary>
    /// Clone of the child PFX_BladeStorm_Pro, placed under the controller's parent like
    /// _bladeStormObj.
    /// </summary>
    private GameObject _bladeStormLargeObj;
    private ParticleSystem[] _bladeStormLarge;
    private ParticleSystem[] _monsterCharge;
    private ParticleSystem[] _skillReady;
    /// <summary>
    /// While it plays, Update moves it to the main runner controller's AllCrlObj position each
    /// frame.
    /// </summary>
    private ParticleSystem _skillReadyBody;
    /// <summary>
    /// Remembers whether _canBeAttacked is on, so Update starts or stops it only when the
    /// barge-target test changes.
    /// </summary>
    private bool _playingAttacked;
    private ParticleSystem[] _canBeAttacked;
    private ParticleSystem[] _slowZone_Mud;
    private ParticleSystem[] _slowZone_Vines;

	private Transform _endingFireWorkTransform;
    private ParticleSystem[] _podiumFireWorkBlue;
    private ParticleSystem[] _podiumFireWorkGold;
    /// <summary>
    /// Overlay that MRStart moves under the main camera. Its MeshRenderer is switched on for Dash3
    /// and off again after a second in Update.
    /// </summary>
    private Transform _dash3CameraBlurTransform;
    private MeshRenderer _cameraRender;
    private Transform _skillReadyCameraBlurTrans;
    private MeshRenderer _skillReadyCameraBlurMeshRenderer;
    /// <summary>
    /// Particles under GO_VFX_SkillCast, started by StartSkillCastEffect and stopped with the other
    /// main-runner groups.
    /// </summary>
    private ParticleSystem[] _skillCastParticles;
    /// <summary>
    /// Seconds since the dash-3 blur started. Update writes it to the material's _TextureTime and
    /// hides the overlay once it reaches 1.
    /// </summary>
    private float _dash3CameraBlurTime;
    private bool _enableBlur;
    /// <summary>
    /// Set when a huge hit lands with a known attacker. Update then reads the animator's
    /// Damage_Ult_Curve to time the large smoke splash and trail.
    /// </summary>
    private bool _checkDamageLrgSplash;
    private bool _checkDamageLrgTrail;
    private ParticleSystem[] _damageMediumSplash;
    private ParticleSystem[] _damageLargeSplash;
    private ParticleSystem[] _damageLargeTrail;
    
    /// <summary>
    /// Lowest and highest emission rates of the dash and jump rings. The slopes in MRStart map the
    /// notifier distance window onto this range.
    /// </summary>
    private const float MIN_EMITTER_RATE = 3f;
    private const float MAX_EMITTER_RATE = 10f;

    /// <summary>
    /// Distances at which the jump notifier and jump guide show. The notifier is visible strictly
    /// between EndJumpHideNotDistance and StartJumpNotifierDistance.
    /// </summary>
    public float StartJumpNotifierDistance = 12f;
    public float EndJumpHideNotDistance = 8f;
    public float StartJumpGuideDistance = 8f;
    /// <summary>
    /// Defaults to 0, so with the default values the dash guide covers distances above 0 and up to
    /// 8.
    /// </summary>
    public float EndJumpGuideDistance;

    public float StartDashNotifierDistance = 12f;
    public float EndDashHideNotDistance = 8f;
    public float StartDashGuideDistance = 8f;
    public float EndDashGuideDistance;

    /// <summary>
    /// The skill-ready blur ramps its shader value from Min to Max over this many seconds and then
    /// hides itself.
    /// </summary>
    public float SkillReadyCameraBlurTime = 1.0f;
    public float SkillReadyCameraBlurValueMin = -1.0f;
    public float SkillReadyCameraBlurValueMax = 1.0f;

    private GameObject _dashNotifierObj;
    private ParticleSystem[] _dashNotifier;
    private ParticleSystem _dashRings;
    private ParticleSystem _dashLaneGuide;
    /// <summary>
    /// Written from outside through the DashDistance setter and read each frame by
    /// DashNotifierEffect.
    /// </summary>
    private float _dashDistance;
    /// <summary>
    /// Slope of ring emission rate against distance. It is worked out once in MRStart from the
    /// public distance fields, so later changes to those fields do not change it.
    /// </summary>
    private float _dashRate;
    /// <summary>
    /// Slope of the ring colour brightness against distance. It is worked out once in MRStart, like
    /// _dashRate.
    /// </summary>
    private float _dashColorRate;
    private float _dashGuideRate;
    private float _stopDistance;

    /// <summary>
    /// Jump counterpart of the dash notifier fields, driven by JumpDistance and JumpNotifierEffect.
    /// </summary>
    private GameObject _jumpNotifierObj;
    private ParticleSystem[] _jumpNotifier;
    private ParticleSystem _jumpRings;
    private ParticleSystem _jumpLaneGuide;
    private float _jumpDistance;
    private float _jumpRate;
    private float _jumpColorRate;
    private float _jumpGuideRate;

    /// <summary>
    /// State of the skill-ready blur ramp: seconds elapsed, the current shader value and whether
    /// the ramp is running.
    /// </summary>
    private float _curReadyCameraBlurtime;
    private float _curSkillReadyCameraBlurValue;
    private bool _isSkillReadyCameraBlur;

    /// <summary>
    /// Start energy bar mesh and its renderer. Update shows them while the countdown runs and
    /// flashes them after the hold.
    /// </summary>
    private Transform _startEnergyBar;
    private MeshRenderer _startBarRender;
    /// <summary>
    /// Counts down during the flash that follows the hold. Once it drops below zero, the scaler
    /// starts and the bar logic switches off.
    /// </summary>
    private float _startBarFlashTime;
    [SerializeField] private float STARTBARFLASHTIME = 1f;
    private bool _enableStartBar;
    /// <summary>
    /// CurrentStageBar divided by PrepareStage. It is kept between frames so that the result branch
    /// can pick an effect after the countdown ends.
    /// </summary>
    private float _currentBarPercent;
    private MRScaler _scaler;
    /// <summary>
    /// Seven slots each. _levels is indexed by the whole bar stage, and _results by the bar
    /// fraction scaled to 0 to 6.
    /// </summary>
    private ParticleSystem[][] _results = new ParticleSystem[7][];
    private ParticleSystem[][] _levels = new ParticleSystem[7][];

    /// <summary>
    /// A single slot, filled for the main runner with the coin-catcher particles that the ability
    /// methods use.
    /// </summary>
    private ParticleSystem[][] _coinCatchers = new ParticleSystem[1][];

    /// <summary>
    /// Main runner only. _normalMaterial holds the material read at start-up, and Reset assigns it
    /// back to the skinned mesh.
    /// </summary>
    private MRRunner _mainRunner;
    private MRRunnerController _mainRunnerController;
    private SkinnedMeshRenderer _mainRunnerRender;
    private Material _normalMaterial;
    public Material _dashCDMaterial;
    private MRScene _scene;
    private Transform _mainCameraTransform;
    private ParticleSystem[] _warningFX;
    private Transform _warningReminder;

    /// <summary>
    /// Swipe hint effects, moved under the main camera with a small upward offset.
    /// </summary>
    private Transform _goSwipe;
    private ParticleSystem[] _goSwipeRight;
    private ParticleSystem[] _goSwipeLeft;
    private ParticleSystem[] _goSwipeUP;
    public GameObject goSwipeR;
    public GameObject goSwipeL;
    public GameObject goSwipeUp;
    private ParticleSystem[] _control_4Way;
    public ParticleSystem[] Control_4Way { get { return _control_4Way; } }

    private ParticleSystem[] _fireballExplosion;

    public ParticleSystem[] GoSwipeRight
    {
        get { return _goSwipeRight; }
    }
    public ParticleSystem[] GOSwipeLeft
    {
        get { return _goSwipeLeft; }
    }
    public ParticleSystem[] GOSwipeUp
    {
        get { return _goSwipeUP; }
    }
    public MeshRenderer Dash3CameraRender
    {
        get { return _cameraRender; }
    }
    public ParticleSystem[] DashNotifier
    {
        get { return _dashNotifier; }
    }
    public ParticleSystem[] JumpNotifier
    {
        get { return _jumpNotifier; }
    }
    public ParticleSystem[] SkillReady
    {
        get { return _skillReady; }
    }

    /// <summary>
    /// Turns emission off before stopping. ResumePS reads that flag, so a system ended here counts
    /// as switched off even while its existing particles fade out.
    /// </summary>
    public void StopPS(ParticleSystem ps)
    {
        ps.enableEmission = false;
        ps.Stop();
    }
    /// <summary>
    /// Starts a system without cutting off one that is already running. A system that still reports
    /// playing with emission on is left as it is, so calling this every frame does not restart it.
    /// </summary>
    public void ResumePS(ParticleSystem ps)
    {
        // Playing but with emission off means StopPS ended it while particles remain. Emission is
        // turned back on and the system is stopped and played again, so it starts over from the
        // beginning.
        if (ps.isPlaying)
        {
            if (!ps.enableEmission)
            {
                ps.enableEmission = true;
                ps.Stop();
                ps.Play();
            }
        }
        else
        {
            // Not playing: emission is turned on if needed and the system plays from the start.
            if (!ps.enableEmission)
            {
                ps.enableEmission = true;
            }
            ps.Play();
        }
    }
    /// <summary>
    /// Set only, with no getter. Outside code sets it, and DashNotifierEffect reads it on the next
    /// frame.
    /// </summary>
    public float DashDistance
    {
        set { _dashDistance = value; }
    }

    public float JumpDistance
    {
        set { _jumpDistance = value; }
    }

    #region SkillRing
    /// <summary>
    /// Holds references to the runner's skill ring UI. MRStart builds it only when a UI_SkillRing
    /// child exists, so _skillRing can be null.
    /// </summary>
    public class SkillRing
    {
        public GameObject SkillRingObj;
        public MeshRenderer RingMesh;
        public ParticleSystem RingFullParticle;
        public ParticleSystem RingUseParticle;
        public MeshRenderer RingCastMesh;

        /// <summary>
        /// Hides the ring and puts both texture offsets back to zero. The offsets are set on
        /// sharedMaterial, so the change reaches every renderer that uses those materials.
        /// </summary>
        public void Reset()
        {
            SkillRingObj.SetActive(false);
            RingMesh.sharedMaterial.SetTextureOffset("_MainTex", Vector2.zero);

            RingFullParticle.Stop();
            RingUseParticle.Stop();
            RingCastMesh.sharedMaterial.SetTextureOffset("_MainTex", Vector2.zero);
        }
        /// <summary>
        /// Only reactivates the object. Offsets and particles stay as Reset left them.
        /// </summary>
        public void Restart()
        {
            SkillRingObj.SetActive(true);
        }
    }
    private SkillRing _skillRing;
    public SkillRing ProSkillRing { get { return _skillRing; } }
    #endregion

    #region EffectSetup
    /// <summary>
    /// Exactly one of the two blade storm clones is active after this call. The RS_BladeStorm
    /// branch and Update act only on whichever one is active.
    /// </summary>
    public void SetBladeStorm(bool normal = true)
    {
        if (normal)
        {
            _bladeStormObj.SetActive(true);
            _bladeStormLargeObj.SetActive(false);
        }
        else
        {
            _bladeStormObj.SetActive(false);
            _bladeStormLargeObj.SetActive(true);
        }
    }
    /// <summary>
    /// Used by Reset. It stops the race groups and, for the main runner, the finish and podium
    /// fireworks, which StopAllRaceParticles leaves alone.
    /// </summary>
    void StopAllParticles()
    {
        StopAllRaceParticles();

        if (_controller.isMainRunner)
        {
            // Stopping the firework for Ending stage
            foreach (ParticleSystem ps in _endingFireWork)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _podiumFireWorkBlue)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _podiumFireWorkGold)
            {
                StopPS(ps);
            }
        }
    }
    /// <summary>
    /// Called on the Ended and SkyMode race states and from StopAllParticles. Groups every runner
    /// owns are stopped first, and main-runner-only groups sit behind the isMainRunner checks
    /// because they are null on other runners.
    /// </summary>
    void StopAllRaceParticles()
    {
        foreach (ParticleSystem ps in _dashSmoke0)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _dashSmoke1)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _dashSmoke2)
        {
            StopPS(ps);
        }

        // Both the template dust and the four cloned dust systems are stopped.
        foreach (ParticleSystem ps in _changeLineDust)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _changeLineDustPar)
        {
            StopPS(ps);
        }

        foreach (ParticleSystem ps in _attackSparkLrg)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _attackSparkMed)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _attackSparkSml)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _attackSparkUtr)
        {
            StopPS(ps);
        }

        foreach (ParticleSystem ps in _attackEffectJump)
        {
            StopPS(ps);
        }

        foreach (ParticleSystem ps in _bargeCollision0)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _bargeCollision1)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _bargeCollision2)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _bargeCollision3)
        {
            StopPS(ps);
        }

        foreach (ParticleSystem ps in _backCollision)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _ultraAttackBck)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _canBeAttacked)
        {
            StopPS(ps);
        }

        foreach (ParticleSystem ps in _fireballExplosion)
        {
            StopPS(ps);
        }

        // The swipe hints are stopped with Stop only, so their emission flag keeps whatever value
        // it had.
        if (_controller.isMainRunner)
        {
            foreach (ParticleSystem goSwipeLeft in _goSwipeLeft)
            {
                goSwipeLeft.Stop();
            }
            foreach (ParticleSystem goSwipeRight in _goSwipeRight)
            {
                goSwipeRight.Stop();
            }
            foreach (ParticleSystem goSwipeUp in _goSwipeUP)
            {
                goSwipeUp.Stop();
            }
            foreach (ParticleSystem ps in _dashCharge0)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _dashCharge1)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _dashCharge2)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _dashCharge3)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _dashChargeRelease0)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _dashChargeRelease1)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _dashChargeRelease2)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _dashChargeRelease3)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _damageMediumSplash)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _attackEffectUtrLeft)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _attackEffectUtrRight)
            {
                StopPS(ps);
            }

            // Blade storm objects are deactivated as well as stopped. The RS_BladeStorm branch
            // activates them again before playing.
            foreach (ParticleSystem ps in _bladeStorm)
            {
                ps.gameObject.SetActive(false);
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _bladeStormLarge)
            {
                ps.gameObject.SetActive(false);
                StopPS(ps);
            }

            // Null when MRStart found no GO_PFX_MonsterCharge child.
            if (_monsterCharge != null)
            {
                foreach (ParticleSystem ps in _monsterCharge)
                {
                    StopPS(ps);
                }
            }
            foreach (ParticleSystem ps in _skillReady)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _dashNotifier)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _jumpNotifier)
            {
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _skillCastParticles)
            {
                StopPS(ps);
            }
        }

        foreach (ParticleSystem ps in _damageLargeTrail)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _damageLargeSplash)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _slowZone_Mud)
        {
            StopPS(ps);
        }
        foreach (ParticleSystem ps in _slowZone_Vines)
        {
            StopPS(ps);
        }

        // The ring is reset on every runner that has one. The skill-ready blur reset is limited to
        // the main runner, the only one that has the blur transform.
        if (_skillRing != null)
        {
            _skillRing.Reset();
        }
        if (_controller.isMainRunner)
        {
            ResetSkillReadyCameraBlur();
        }
    }

    /// <summary>
    /// Only CoinCatcher has an effect here. Every other skill type passes through without doing
    /// anything.
    /// </summary>
    public void playAbilityEffect(MRSkillType skillType)
    {
        switch (skillType)
        {
            case MRSkillType.CoinCatcher:
                foreach (ParticleSystem ps in _coinCatchers[0])
                {
                    ResumePS(ps);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// CoinCatcher particles are stopped. Blade storm systems are played and then stopped at once,
    /// the same pair of calls the state handler uses when blade storm ends.
    /// </summary>
    public void stopAbilityEffect(MRSkillType skillType)
    {
        switch (skillType)
        {
            case MRSkillType.CoinCatcher:
                foreach (ParticleSystem ps in _coinCatchers[0])
                {
                    ps.enableEmission = false;
                    StopPS(ps);
                }
                break;
            case MRSkillType.BladeStorm:
                foreach (ParticleSystem ps in _bladeStorm)
                {
                    ps.Play();
                    StopPS(ps);
                }
                foreach (ParticleSystem ps in _bladeStormLarge)
                {
                    ps.Play();
                    StopPS(ps);
                }
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// One-time set-up. It must run before Update can do anything useful, since Update checks
    /// _controller for null. It ends with Reset, so every effect starts stopped.
    /// </summary>
    public void MRStart()
    {
        // Both layers must exist in the project. Reset and the huge-barge branches build camera
        // masks from these indices.
        _ultraLayer = LayerMask.NameToLayer("UltraEffectLayer");
        _cameraDefaultLayer = LayerMask.NameToLayer("Default");
        _scene = MRScene.Instance;
		
		//---------------------- Runner Particles ----------------------/

        MRRunnerController[] controllers = transform.parent.GetComponents<MRRunnerController>();
        _control_4Way = MRHelper.FindInChildren(gameObject, "Control_4Way", false).GetComponentsInChildren<ParticleSystem>();

        // The first enabled controller wins. At least one must be enabled, because _controller is
        // used straight away when subscribing below.
        foreach (MRRunnerController controller in controllers)
        {
            if (controller.enabled)
            {
                _controller = controller;
                break;
            }
        }
		// Removing the handler before adding it keeps a repeated MRStart from subscribing twice.
		// The same pattern is used for every subscription below.
		_controller.StateChanged -= RunnerStateChangedEventHandler;
        _controller.StateChanged += RunnerStateChangedEventHandler;

        // The scene camera has to exist by now. Several overlays are moved under its transform
        // further down.
        _mainSystemCamera = _scene.MainCamera;
        _mainCameraTransform = _mainSystemCamera.transform;

        //// Boosting Smoke
        _dashSmoke0 = transform.FindChild("GO_VFX_DashSmoke_01").GetComponentsInChildren<ParticleSystem>();
        _dashSmoke1 = transform.FindChild("GO_VFX_DashSmoke_02").GetComponentsInChildren<ParticleSystem>();
        _dashSmoke2 = transform.FindChild("GO_VFX_DashSmoke_03").GetComponentsInChildren<ParticleSystem>();
        _canBeAttacked = transform.FindChild("GO_VFX_AttackTarget").GetComponentsInChildren<ParticleSystem>();

        // The background's root object is moved to the ultra layer before its particles are
        // collected, so it is drawn when the camera culls down to that layer.
        Transform ultraBck = transform.FindChild("GO_VFX_UltraAttack_BG");
        ultraBck.gameObject.layer = _ultraLayer;
        _ultraAttackBck = ultraBck.GetComponentsInChildren<ParticleSystem>();

        if (_controller.isMainRunner)
        {
            // The whole main runner hierarchy goes onto the ultra layer, so the runner stays
            // visible during a huge barge's ultra-only culling.
            SetLayerRecursively(_controller.gameObject, _ultraLayer);
            //Particle Init Setup
            _prepareGame = _scene.PrepareGame;
            // The end stage has to supply at least two FireworkTransforms. The podium fireworks
            // are moved under entries 0 and 1.
            var endStage = _scene.EndStage;

            _prepareGame.PrepareStateEventHandler -= MRPrepareStateEventHandler;
            _prepareGame.PrepareStateEventHandler += MRPrepareStateEventHandler;
            _prepareGame.PrepareEventHandler -= PrepareEventHandler;
            _prepareGame.PrepareEventHandler += PrepareEventHandler;

            // Charging Effects for Boost
            Transform runnerFX = transform.FindChild("MainRunnerFX(Clone)");
            // Children are looked up under the instantiated MainRunnerFX(Clone) object. The
            // (Clone) suffix is part of the name the lookup matches.
            _dashCharge0 = runnerFX.FindChild("GO_VFX_DashCharge00").GetComponentsInChildren<ParticleSystem>();
            _dashCharge1 = runnerFX.FindChild("GO_VFX_DashCharge01").GetComponentsInChildren<ParticleSystem>();
            _dashCharge2 = runnerFX.FindChild("GO_VFX_DashCharge02").GetComponentsInChildren<ParticleSystem>();
            _dashCharge3 = runnerFX.FindChild("GO_VFX_DashCharge03").GetComponentsInChildren<ParticleSystem>();

            // Release Effects for Boost
            _dashChargeRelease0 = runnerFX.FindChild("GO_VFX_DashChargeRelease01").GetComponentsInChildren<ParticleSystem>();
            _dashChargeRelease1 = runnerFX.FindChild("GO_VFX_DashChargeRelease02").GetComponentsInChildren<ParticleSystem>();
            _dashChargeRelease2 = runnerFX.FindChild("GO_VFX_DashChargeRelease03").GetComponentsInChildren<ParticleSystem>();
            _dashChargeRelease3 = runnerFX.FindChild("GO_VFX_DashChargeRelease04").GetComponentsInChildren<ParticleSystem>();

            // The dash-3 blur overlay is hidden first. It is then moved under the camera with a
            // zero local position and rotation so it stays fixed in front of the view.
            _dash3CameraBlurTransform = runnerFX.FindChild("GO_VFX_Dash3_CameraBlur");
            _cameraRender = _dash3CameraBlurTransform.GetComponentInChildren<MeshRenderer>();

            _cameraRender.enabled = false;
            _dash3CameraBlurTransform.parent = _mainCameraTransform;
            _dash3CameraBlurTransform.localPosition = Vector3.zero;
            _dash3CameraBlurTransform.localRotation = Quaternion.identity;

            // EndStage Play
			_endingFireWorkTransform = runnerFX.FindChild("GO_FinishFireWorks");
            // Finish fireworks follow the camera, so they fill the screen however the camera moves
            // during the ending.
            _endingFireWorkTransform.parent = _mainCameraTransform;
            _endingFireWorkTransform.localPosition = Vector3.zero;
            _endingFireWorkTransform.localRotation = Quaternion.identity;

            ParticleSystem[] firework0 = _endingFireWorkTransform.FindChild("GO_Finish_FW_Right").GetComponentsInChildren<ParticleSystem>();
            ParticleSystem[] firework1 = _endingFireWorkTransform.FindChild("GO_Finish_FW_Left").GetComponentsInChildren<ParticleSystem>();
            // Right systems come first, then left. For example, 3 right and 2 left give an array
            // of 5, with the left ones starting at index 3.
            _endingFireWork = new ParticleSystem[firework0.Length + firework1.Length];
            firework0.CopyTo(_endingFireWork, 0);
            firework1.CopyTo(_endingFireWork, firework0.Length);

            // The podium fireworks' particles are collected before their transforms leave the
            // runner for the end-stage firework points.
            Transform podiumFireWorkBlue = runnerFX.FindChild("GO_FireWork_Blue");
            Transform podiumFireWorkGold = runnerFX.FindChild("GO_FireWork_Gold");

            _podiumFireWorkBlue = podiumFireWorkBlue.GetComponentsInChildren<ParticleSystem>();
            _podiumFireWorkGold = podiumFireWorkGold.GetComponentsInChildren<ParticleSystem>();
            podiumFireWorkBlue.parent = endStage.FireworkTransforms[0];
            podiumFireWorkGold.parent = endStage.FireworkTransforms[1];

            podiumFireWorkBlue.localPosition = Vector3.zero;
            podiumFireWorkBlue.localRotation = Quaternion.identity;

            podiumFireWorkGold.localPosition = Vector3.zero;
            podiumFireWorkGold.localRotation = Quaternion.identity;


            // The skill-ready blur is also moved under the camera. Its renderer's shared material
            // is what the blur methods animate.
            _skillReadyCameraBlurTrans = runnerFX.FindChild("GO_VFX_SkillReady_CameraBlur");
            _skillReadyCameraBlurMeshRenderer = _skillReadyCameraBlurTrans.FindChild("FX_SkillReady_CameraBlur").GetComponent<MeshRenderer>();
            _skillReadyCameraBlurTrans.parent = _mainCameraTransform;
            _skillReadyCameraBlurTrans.localPosition = Vector3.zero;
            _skillReadyCameraBlurTrans.localRotation = Quaternion.identity;

            // Main-runner-only groups looked up directly under this transform.
            _dashPrepare = transform.FindChild("GO_VFX_DashChargeSmoke01").GetComponentsInChildren<ParticleSystem>();
            _attackFront = transform.FindChild("GO_VFX_AttackSparks_01_Forward").GetComponentsInChildren<ParticleSystem>();
            _attackBehind = transform.FindChild("GO_VFX_AttackSparks_01_Backward").GetComponentsInChildren<ParticleSystem>();
            _reverseShot = transform.FindChild("Powerup00_ReverseShot").GetComponentsInChildren<ParticleSystem>();
            _autoDash = transform.FindChild("Powerup02_AutoDash").GetComponentsInChildren<ParticleSystem>();

            // BladeStorm
            _bladeStormObj = (GameObject)Instantiate(transform.FindChild("PFX_BladeStorm_Large").gameObject);
            // The blade storm clones sit under the controller's parent, the same space as the
            // controller. Update copies the controller's local position onto them, so they follow
            // the runner without taking on its rotation or scale.
            _bladeStormObj.transform.parent = transform.parent.parent;
            _bladeStormObj.transform.localRotation = Quaternion.identity;
            _bladeStormObj.transform.localScale = Vector3.one;
            _bladeStorm = _bladeStormObj.GetComponentsInChildren<ParticleSystem>();

            // Monster Charge
            GameObject monsterChargeObj = MRHelper.FindInChildren(gameObject, "GO_PFX_MonsterCharge", false);
            // The monster charge is optional. Without it _monsterCharge stays null, and every use
            // checks for that.
            if (monsterChargeObj != null)
            {
                _monsterCharge = monsterChargeObj.GetComponentsInChildren<ParticleSystem>();
            }

            _skillReady = transform.FindChild("GO_VFX_SkillReady").GetComponentsInChildren<ParticleSystem>();
            // BodyGlow is looked up inside GO_VFX_SkillReady and stored separately from the
            // _skillReady array, which also contains it. Update uses it to follow the main runner.
            _skillReadyBody = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "GO_VFX_SkillReady", true), "BodyGlow", true)
                .GetComponent<ParticleSystem>();

            _bladeStormLargeObj = (GameObject)Instantiate(transform.FindChild("PFX_BladeStorm_Pro").gameObject);
            _bladeStormLargeObj.transform.parent = transform.parent.parent;
            _bladeStormLargeObj.transform.localRotation = Quaternion.identity;
            _bladeStormLargeObj.transform.localScale = Vector3.one;
            _bladeStormLarge = _bladeStormLargeObj.GetComponentsInChildren<ParticleSystem>();

            _goSwipe = runnerFX.FindChild("GO_Swipe");
            _goSwipe.parent = _mainCameraTransform;
            // The swipe hints sit 0.1 units above the camera origin.
            _goSwipe.transform.localPosition = new Vector3(0, 0.1f, 0);
            _goSwipe.transform.localRotation = Quaternion.identity;

            _goSwipeRight = MRHelper.FindInChildren(_goSwipe.gameObject, "GO_SwipeRight", false).GetComponentsInChildren<ParticleSystem>();
            _goSwipeLeft = MRHelper.FindInChildren(_goSwipe.gameObject, "GO_SwipeLeft", false).GetComponentsInChildren<ParticleSystem>();
            _goSwipeUP = MRHelper.FindInChildren(_goSwipe.gameObject, "GO_SwipeUp", false).GetComponentsInChildren<ParticleSystem>();

            // The same swipe objects are found again and exposed as public GameObjects alongside
            // their particle arrays.
            goSwipeR = MRHelper.FindInChildren(_goSwipe.gameObject, "GO_SwipeRight", false);
            goSwipeL = MRHelper.FindInChildren(_goSwipe.gameObject, "GO_SwipeLeft", false);
            goSwipeUp = MRHelper.FindInChildren(_goSwipe.gameObject, "GO_SwipeUp", false);

            _coinCatchers[0] = transform.FindChild("Ability00_CoinCatcher_CrankHead").GetComponentsInChildren<ParticleSystem>();

            // The dash notifier holds the rings, which have a fading rate and colour, and the lane
            // guide. DashNotifierEffect drives the two with different distance windows.
            _dashNotifierObj = MRHelper.FindInChildren(gameObject, "PFX_DashNotifier", false);
            _dashNotifier = _dashNotifierObj.GetComponentsInChildren<ParticleSystem>();
            _dashRings = MRHelper.FindInChildren(_dashNotifierObj, "PFX_DashRings", false).GetComponent<ParticleSystem>();
            _dashLaneGuide = 
                MRHelper.FindInChildren(_dashRings.gameObject, "PFX_LaneGuide", false).GetComponent<ParticleSystem>();

            // With the defaults (start 12, end 8, rates 3 to 10) this gives -(10-3)/(12-8) = -1.75
            // per unit. If the start and end distances were equal the divisor would be zero and
            // the slope infinite.
            _dashRate = -(MAX_EMITTER_RATE - MIN_EMITTER_RATE) / (StartDashNotifierDistance - EndDashHideNotDistance);
            // With the defaults, -1/(12-8) = -0.25 per unit, so the colour factor falls from 1 at
            // distance 8 to 0 at distance 12.
            _dashColorRate = -1f / (StartDashNotifierDistance - EndDashHideNotDistance);

            // The jump notifier has rings but no lane guide lookup. JumpNotifierEffect drives only
            // the rings and the notifier group.
            _jumpNotifierObj = MRHelper.FindInChildren(gameObject, "PFX_JumpNotifier", false);
            _jumpNotifier = _jumpNotifierObj.GetComponentsInChildren<ParticleSystem>();
            _jumpRings = MRHelper.FindInChildren(_jumpNotifierObj, "PFX_JumpRings", false).GetComponent<ParticleSystem>();

            // Same slopes as the dash rings, built from the jump distances. The defaults give the
            // same -1.75 and -0.25.
            _jumpRate = -(MAX_EMITTER_RATE - MIN_EMITTER_RATE) / (StartJumpNotifierDistance - EndJumpHideNotDistance);
            _jumpColorRate = -1f / (StartJumpNotifierDistance - EndJumpHideNotDistance);

            _skillCastParticles = MRHelper.FindInChildren(gameObject, "GO_VFX_SkillCast", false).GetComponentsInChildren<ParticleSystem>();
        }
        // Listening to Scene state change
        _scene.RaceEventHandler -= RaceStateChangeHandler;
        // Every runner, main or not, listens for race state changes and slow zones.
        _scene.RaceEventHandler += RaceStateChangeHandler;

        _scene.RunnerSlowZoneEventHandler -= RunnerSlowZoneHandler;
        _scene.RunnerSlowZoneEventHandler += RunnerSlowZoneHandler;

        //Barge Transform Setup
        _bargeCollisionTransform0 = transform.FindChild("GO_VFX_ChrCollision_01_Sml");
        // Collision effect transforms. The state handler moves them to the contact point before
        // playing their particles.
        _bargeCollisionTransform1 = transform.FindChild("GO_VFX_ChrCollision_02_Med");
        _bargeCollisionTransform2 = transform.FindChild("GO_VFX_ChrCollision_03_Lrg");
        _bargeCollisionTransform3 = transform.FindChild("GO_VFX_ChrCollision_04_Utr");
        _backCollisionTransform = transform.FindChild("GO_VFX_ChrCollision_05_AttackBehind");

        //DashAttack Transform Setup
        _attackSparkSmlTrans = transform.FindChild("GO_VFX_AttackSparks_01_Sml");
        _attackSparkMedTrans = transform.FindChild("GO_VFX_AttackSparks_02_Med");
        _attackSparkLrgTrans = transform.FindChild("GO_VFX_AttackSparks_03_Lrg");
        _attackSparkUtrTrans = transform.FindChild("GO_VFX_AttackSparks_04_Ult");
        _attackJumpTrans = transform.FindChild("GO_VFX_JumpAttack");

        // The dust pool. The template and four clones are built for every runner, though only the
        // main runner branch and ChangeLineDustFB play the clones.
        _changeLineDustObj = MRHelper.FindInChildren(gameObject, "GO_VFX_ChangeLaneDust", false);
        _changeLineDust = _changeLineDustObj.GetComponentsInChildren<ParticleSystem>();
        _changeLineDustList = new List<GameObject>();
        _changeLineDustPar = new List<ParticleSystem>();
        for (int i = 0; i < 4; i++)
        {
            // Each clone goes under the controller's parent, so a dust puff stays where it was
            // placed instead of moving with the runner.
            GameObject dust = (GameObject)Instantiate(_changeLineDustObj);
            dust.transform.parent = transform.parent.parent;
            ParticleSystem changeLineDust = dust.GetComponentInChildren<ParticleSystem>();
            // Clones start stopped. The pool code picks a clone by finding one whose isStopped is
            // true.
            changeLineDust.Stop();
            _changeLineDustList.Add(dust);
            _changeLineDustPar.Add(changeLineDust);
        }

        //DashAttack ParticleSystem Setup
        _attackSparkSml = _attackSparkSmlTrans.GetComponentsInChildren<ParticleSystem>();
        // Each particle array is collected from the transforms found above, so those transforms
        // must exist under this object.
        _attackSparkMed = _attackSparkMedTrans.GetComponentsInChildren<ParticleSystem>();
        _attackSparkLrg = _attackSparkLrgTrans.GetComponentsInChildren<ParticleSystem>();
        _attackSparkUtr = _attackSparkUtrTrans.GetComponentsInChildren<ParticleSystem>();
        _attackEffectJump = _attackJumpTrans.GetComponentsInChildren<ParticleSystem>();

        _bargeCollision0 = _bargeCollisionTransform0.GetComponentsInChildren<ParticleSystem>();
        _bargeCollision1 = _bargeCollisionTransform1.GetComponentsInChildren<ParticleSystem>();
        _bargeCollision2 = _bargeCollisionTransform2.GetComponentsInChildren<ParticleSystem>();
        _bargeCollision3 = _bargeCollisionTransform3.GetComponentsInChildren<ParticleSystem>();
        _backCollision = _backCollisionTransform.GetComponentsInChildren<ParticleSystem>();

        // Slow-zone effects for mud and vines, toggled by RunnerSlowZoneHandler.
        _slowZone_Mud = transform.FindChild("GO_VFX_SlowZone_Mud").GetComponentsInChildren<ParticleSystem>();
        _slowZone_Vines = transform.FindChild("GO_VFX_SlowZone_Vines").GetComponentsInChildren<ParticleSystem>();

        _damageMediumSplash = transform.FindChild("GO_VFX_Damage_Med_SmokeSplash").GetComponentsInChildren<ParticleSystem>();
        _damageLargeSplash = transform.FindChild("GO_VFX_Damage_Lrg_SmokeSplash").GetComponentsInChildren<ParticleSystem>();
        _damageLargeTrail = transform.FindChild("GO_VFX_Damage_Lrg_SmokeTrail").GetComponentsInChildren<ParticleSystem>();
        
        // Big fireball explosion, played through PlayFireBallExplostion.
        _fireballExplosion = transform.FindChild("GO_VFX_Fireball_Explosion_Big").GetComponentsInChildren<ParticleSystem>();

        // Skill Ring
        if (MRHelper.FindInChildren(gameObject, "UI_SkillRing", false) != null)
        {
            // The ring is built only when UI_SkillRing exists. Its mesh, two particle systems and
            // casting mesh are expected inside it.
            _skillRing = new SkillRing();
            _skillRing.SkillRingObj = MRHelper.FindInChildren(gameObject, "UI_SkillRing", false);
            _skillRing.RingMesh = MRHelper.FindInChildren(_skillRing.SkillRingObj, "SkillRing_MESH", false).GetComponent<MeshRenderer>();
            _skillRing.RingFullParticle = MRHelper.FindInChildren(_skillRing.SkillRingObj, "PFX_SkillRingFull", false).GetComponent<ParticleSystem>();
            _skillRing.RingUseParticle = MRHelper.FindInChildren(_skillRing.SkillRingObj, "PFX_SkillRingUse", false).GetComponent<ParticleSystem>();
            _skillRing.RingCastMesh = MRHelper.FindInChildren(_skillRing.SkillRingObj, "UI_SkillRing_Casting", true).GetComponent<MeshRenderer>();
        }

        if (_controller.isMainRunner)
        {
            // Both arrays are empty, so the loops over them in PlayUtrEffect and on leaving a huge
            // barge run zero times.
            _attackEffectUtrLeft = new ParticleSystem[0];
            _attackEffectUtrRight = new ParticleSystem[0];

            // Reading .material gives the renderer its own material instance. Reset later puts
            // that instance back through sharedMaterial.
            _mainRunner = _controller.Runner;
            _mainRunnerRender = _mainRunner.GetComponentInChildren<SkinnedMeshRenderer>();
            _normalMaterial = _mainRunnerRender.material;
        }
        
        // The scene's main runner controller. Non-main runners ask it in Update whether they are
        // the current barge target.
        _mainRunnerController = _scene.GetMainRunnerController();
        // Resetting last means every group found above begins stopped, with the layers and camera
        // mask set to the start-of-race state.
        Reset();
    }
    /// <summary>
    /// Also callable from outside to return the runner's effects to their race-start state: all
    /// particles stopped, material restored, blur off, damage checks cleared.
    /// </summary>
    public void Reset()
    {
        StopAllParticles();
        if (_controller.isMainRunner)
        {
            // Puts back the material captured in MRStart.
            _mainRunnerRender.sharedMaterial = _normalMaterial;
            _dash3CameraBlurTime = 0;
            _cameraRender.enabled = false;
            _enableBlur = false;
        }
        else
        {
            // Other runners return to the default layer, undoing the move a huge barge makes when
            // they are the one hit.
            SetLayerRecursively(_controller.gameObject, _cameraDefaultLayer);
        }
        // Clearing these stops Update from reading the damage curve for a hit that no longer
        // applies.
        _checkDamageLrgSplash = false;
        _checkDamageLrgTrail = false;
        _playingAttacked = false;
        // Default is layer 0, so the mask is bit 0 plus the ultra bit. If the ultra layer were 8,
        // the mask would be 1 | 256 = 257.
        _mainSystemCamera.cullingMask = (1 << _cameraDefaultLayer | 1 << _ultraLayer);
    }
    // Set child layer
    static void SetLayerRecursively(GameObject go, int layerNumber)
    {
        // Sets the layer depth first on the object and all its descendants. A null object ends
        // that branch at once.
        if (go == null)
        {
            return;
        }
        go.layer = layerNumber;
        // Enumerating a Transform walks its direct children, and each child repeats the walk for
        // its own children.
        foreach (Transform child in go.transform)
        {
            if (child == null)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, layerNumber);
        }
    }

    /// <summary>
    /// Every runner's FX gets every slow-zone event, so only events for this controller's runner
    /// are handled.
    /// </summary>
    public void RunnerSlowZoneHandler(object sender, MRRunnerSlowZoneEventArgs evt)
    {
        if (evt.runner == _controller.Runner)
        {
            // moveIn and moveOut are checked separately. An event with both set starts the zone
            // effect and then stops it. Affector types other than Mud and Vines are ignored.
            if (evt.moveIn == true)
            {
                switch (evt.type)
                {
                    case AffectorType.Mud:
                        foreach (ParticleSystem ps in _slowZone_Mud)
                        {
                            ResumePS(ps);
                        }
                        break;
                    case AffectorType.Vines:
                        foreach (ParticleSystem ps in _slowZone_Vines)
                        {
                            ResumePS(ps);
                        }
                        break;
                }
            }
            if (evt.moveOut == true)
            {
                switch (evt.type)
                {
                    case AffectorType.Mud:
                        foreach (ParticleSystem ps in _slowZone_Mud)
                        {
                            StopPS(ps);
                        }
                        break;
                    case AffectorType.Vines:
                        foreach (ParticleSystem ps in _slowZone_Vines)
                        {
                            StopPS(ps);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine. After 0.4 seconds it starts the side-specific ultra effect chosen by
    /// the flag.
    /// </summary>
    IEnumerator PlayUtrEffect(bool right)
    {
        yield return new WaitForSeconds(0.4f);
        if (right)
        {
            foreach (ParticleSystem ps in _attackEffectUtrRight)
            {
                ResumePS(ps);
            }
        }
        else
        {
            foreach (ParticleSystem ps in _attackEffectUtrLeft)
            {
                ResumePS(ps);
            }
        }
    }

    /// <summary>
    /// Handles only RaceStateChange events, which must carry MRRaceStateEventArgs. With any other
    /// type the cast gives null and the state reads throw.
    /// </summary>
    public void RaceStateChangeHandler(object sender, MREventArgs arg)
    {
        if (arg.eve == MREventArgs.GameEvent.RaceStateChange)
        {
            MRRaceStateEventArgs metarg = arg as MRRaceStateEventArgs;

            // Ended and SkyMode both clear the race particles. Every other state reactivates the
            // skill ring.
            if (metarg.currentState == MRRaceState.Ended)
            {
                StopAllRaceParticles();
            }
            else if(metarg.currentState == MRRaceState.SkyMode)
            {
                StopAllRaceParticles();
            }
            else 
	        {
                if (_skillRing != null)
                {
                    _skillRing.Restart();
                }
	        }

            // The fireworks are main-runner only. StopAllRaceParticles does not touch them, so the
            // podium fireworks started on Ended keep playing.
            if (_controller.isMainRunner)
            { 
                // The finish fireworks play on entering Ending only when the scene counter's
                // CheckBreakInRace returns true.
                if (metarg.currentState == MRRaceState.Ending && _scene.Counter.CheckBreakInRace())
                {
                    foreach (ParticleSystem ps in _endingFireWork)
                    {
                        ResumePS(ps);
                    }
                }
                else if (metarg.currentState == MRRaceState.Ended)
                {
                    foreach (ParticleSystem ps in _podiumFireWorkBlue)
                    {
                        ResumePS(ps);
                    }

                    foreach (ParticleSystem ps in _podiumFireWorkGold)
                    {
                        ResumePS(ps);
                    }
                }

                // Leaving Ending stops the finish fireworks, and leaving Ended stops the podium
                // fireworks, whatever the new state is.
                if (metarg.oldState == MRRaceState.Ending)
                {
                    foreach (ParticleSystem ps in _endingFireWork)
                    {
                        StopPS(ps);
                    }
                }
                else if (metarg.oldState == MRRaceState.Ended)
                {
                    foreach (ParticleSystem ps in _podiumFireWorkBlue)
                    {
                        StopPS(ps);
                    }

                    foreach (ParticleSystem ps in _podiumFireWorkGold)
                    {
                        StopPS(ps);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs in five stages: the main runner stops the sparks of a barge it is leaving; any runner
    /// starts dash or hurt effects for its new state; the main runner starts its own barge, attack,
    /// blade storm and dust effects; effects of the old state stop; and monster charge and blade
    /// storm stop unless the new state needs them.
    /// </summary>
    private void RunnerStateChangedEventHandler(object sender, MRRunnerStateChangedEventArgs evt)
    {
        // Stop previous collision effect of Lane change animation
        if (evt.controller.isMainRunner == true)
        {
            // Barge sparks are stopped with Stop only. Their emission stays on, and the barge
            // branches below turn it on again before playing.
            if (evt.oldState == MRRunnerState.RS_BargeRight_Normal)
            {
                foreach (ParticleSystem attackspark in _attackSparkSml)
                {
                    attackspark.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeLeft_Normal)
            {
                foreach (ParticleSystem bargecollision in _attackSparkSml)
                {
                    bargecollision.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeLeft_Big)
            {
                foreach (ParticleSystem attackspark in _attackSparkLrg)
                {
                    attackspark.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeRight_Big)
            {
                foreach (ParticleSystem bargecollision in _attackSparkLrg)
                {
                    bargecollision.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeRight_Middle)
            {
                foreach (ParticleSystem attackspark in _attackSparkMed)
                {
                    attackspark.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeLeft_Middle)
            {
                foreach (ParticleSystem bargecollision in _attackSparkMed)
                {
                    bargecollision.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeLeft_Huge)
            {
                // Leaving a huge barge puts back the mask with both layers, ending the ultra-only
                // view that the barge started.
                _mainSystemCamera.cullingMask = (1 << _cameraDefaultLayer | 1 << _ultraLayer);
                foreach (ParticleSystem _attackEffectUtrLeft in _attackEffectUtrLeft)
                {
                    _attackEffectUtrLeft.Stop();
                }
                foreach (ParticleSystem _attackSparkUtr in _attackSparkUtr)
                {
                    _attackSparkUtr.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_BargeRight_Huge)
            {
                _mainSystemCamera.cullingMask = (1 << _cameraDefaultLayer | 1 << _ultraLayer);
                foreach (ParticleSystem _attackEffectUtrRight in _attackEffectUtrRight)
                {
                    _attackEffectUtrRight.Stop();
                }
                foreach (ParticleSystem _attackSparkUtr in _attackSparkUtr)
                {
                    _attackSparkUtr.Stop();
                }
            }
            else if (evt.oldState == MRRunnerState.RS_Jump_High)
            {
                foreach (ParticleSystem _attackEffectJump in _attackEffectJump)
                {
                    _attackEffectJump.Stop();
                }
            }
        }
        // Dash levels map to smoke groups 0 to 2. The main runner also plays the matching
        // charge-release group.
        if (evt.currentState == MRRunnerState.RS_Dash1 || evt.currentState == MRRunnerState.RS_StartDash1)
        {
            foreach (ParticleSystem smoke in _dashSmoke0)
            {
                ResumePS(smoke);
            }
            if (_controller.isMainRunner == true)
            {
                foreach (ParticleSystem ps in _dashChargeRelease0)
                {
                    ResumePS(ps);
                }
            }

        }
        else if (evt.currentState == MRRunnerState.RS_Dash2 || evt.currentState == MRRunnerState.RS_StartDash2)
        {
            foreach (ParticleSystem smoke in _dashSmoke1)
            {
                ResumePS(smoke);
            }
            if (_controller.isMainRunner == true)
            {
                foreach (ParticleSystem ps in _dashChargeRelease1)
                {
                    ResumePS(ps);
                }
            }
        }
        else if (evt.currentState == MRRunnerState.RS_Dash3 || evt.currentState == MRRunnerState.RS_StartDash3)
        {
            if (_controller.isMainRunner == true)
            {
                foreach (ParticleSystem ps in _dashChargeRelease2)
                {
                    ResumePS(ps);
                }
                // Arms the dash-3 blur. Update advances _dash3CameraBlurTime from 0 and hides the
                // overlay after a second.
                _cameraRender.enabled = true;
                _dash3CameraBlurTime = 0;
                _enableBlur = true;
            }
            foreach (ParticleSystem smoke in _dashSmoke2)
            {
                ResumePS(smoke);
            }
        }
        else if (evt.currentState == MRRunnerState.RS_CollisionFromBack)
        {
            // Midpoint of the two runners. For example, a runner at (0,0,10) hit by one at
            // (2,0,10) gets the effect at (1,0,10). HurtFrom must be set for this state.
            _backCollisionTransform.position = (evt.controller.Runner.transform.position +
                                                    evt.controller.HurtFrom.transform.position) / 2;
            foreach (ParticleSystem ps in _backCollision)
            {
                ResumePS(ps);
            }
        }
        else if (evt.currentState == MRRunnerState.RS_Barge_Dash)
        {
            foreach (ParticleSystem smoke in _dashSmoke2)
            {
                ResumePS(smoke);
            }
        }
        else if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Normal)
        { 
            _bargeCollisionTransform0.position = (evt.controller.Runner.transform.position +
                                                    evt.controller.HurtFrom.transform.position) / 2;
            foreach (ParticleSystem ps in _bargeCollision0)
            {
                ResumePS(ps);
            }
        }
        else if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Middle)
        {
            _bargeCollisionTransform1.position = (evt.controller.Runner.transform.position +
                                                    evt.controller.HurtFrom.transform.position) / 2;
            foreach (ParticleSystem ps in _bargeCollision1)
            {
                ResumePS(ps);
            }
        }
        else if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Big)
        {
			_bargeCollisionTransform2.position = (evt.controller.Runner.transform.position +
                                                    evt.controller.HurtFrom.transform.position) / 2;
            foreach (ParticleSystem ps in _bargeCollision2)
            {
                ResumePS(ps);
			}
        }
        else if (evt.currentState == MRRunnerState.RS_HurtFromLeft_Huge)
        {
            // only if there is a runner - so not for stun boost
            if (evt.controller.HurtFrom != null)
            {
                // A Main attacker puts the effect at the midpoint, and a Chaser puts it on the
                // hurt runner. Any other attacker type leaves the transform where it was last
                // placed.
                if (evt.controller.HurtFrom.runnerType == MRRunnerType.Main)
                {
                    _bargeCollisionTransform3.position = (evt.controller.Runner.transform.position +
                                                            evt.controller.HurtFrom.transform.position) / 2;
                }
                else if (evt.controller.HurtFrom.runnerType == MRRunnerType.Chaser)
                {
                    _bargeCollisionTransform3.position = evt.controller.Runner.transform.position;
                }

                // Without a HurtFrom runner nothing plays and the damage-smoke flags stay off.
                foreach (ParticleSystem ps in _bargeCollision3)
                {
                    ResumePS(ps);
                }
                // Update now watches the animator's Damage_Ult_Curve to start the trail and then
                // the splash for this hit.
                _checkDamageLrgSplash = true;
                _checkDamageLrgTrail = true;
            }
        }
        
        // This section belongs to the main runner only. It starts its attack effects and stops the
        // attack and prepare effects of the state it leaves.
        if (evt.controller.isMainRunner == true)
        {
            if (evt.currentState == MRRunnerState.RS_BargeRight_Normal)
            {                
                // Aims the sparks along the camera's sideways axis, turned round when the scene is
                // not moving forward. With IsForward true, a right barge points to the camera's
                // left. The camera's up keeps the sparks level with the view.
                _attackSparkSmlTrans.LookAt(_attackSparkSmlTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.right : Vector3.left), _mainCameraTransform.rotation * Vector3.up);
                // The sparks start after _attackDelayTime (0.13 s by default). Emission is turned
                // on first, because leaving the barge state stopped them with Stop only.
                MRTimerEvent.SetTimer(this, _attackDelayTime, new TimerEventCallback(() =>
 				{
					foreach (ParticleSystem attackspark in _attackSparkSml)
					{
						attackspark.enableEmission = true;
						attackspark.Play();
					}	
				}));
            }
            else if (evt.currentState == MRRunnerState.RS_BargeLeft_Normal)
            {
                // Left barges use the opposite pair of directions from right barges, for every
                // strength.
                _attackSparkSmlTrans.LookAt(_attackSparkSmlTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.left : Vector3.right), _mainCameraTransform.rotation * Vector3.up);
                MRTimerEvent.SetTimer(this, _attackDelayTime, new TimerEventCallback(() =>
                {
                    foreach (ParticleSystem attackspark in _attackSparkSml)
                    {
                        attackspark.enableEmission = true;
                        attackspark.Play();
                    }
                }));
            }
            else if (evt.currentState == MRRunnerState.RS_BargeLeft_Big)
            {
                
                _attackSparkLrgTrans.LookAt(_attackSparkLrgTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.left : Vector3.right), _mainCameraTransform.rotation * Vector3.up);
                MRTimerEvent.SetTimer(this, _attackDelayTime, new TimerEventCallback(() =>
                {
                    foreach (ParticleSystem attackspark in _attackSparkLrg)
                    {
                        attackspark.enableEmission = true;
                        attackspark.Play();
                    }
                }));
            }
            else if (evt.currentState == MRRunnerState.RS_BargeRight_Big)
            {
                _attackSparkLrgTrans.LookAt(_attackSparkLrgTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.right : Vector3.left), _mainCameraTransform.rotation * Vector3.up);
                MRTimerEvent.SetTimer(this, _attackDelayTime, new TimerEventCallback(() =>
                {
                    foreach (ParticleSystem attackspark in _attackSparkLrg)
                    {
                        attackspark.enableEmission = true;
                        attackspark.Play();
                    }
                }));
            }
            else if (evt.currentState == MRRunnerState.RS_BargeRight_Middle)
            {
                _attackSparkMedTrans.LookAt(_attackSparkMedTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.right : Vector3.left), _mainCameraTransform.rotation * Vector3.up);
                MRTimerEvent.SetTimer(this, _attackDelayTime, new TimerEventCallback(() =>
                {
                    foreach (ParticleSystem attackspark in _attackSparkMed)
                    {
                        attackspark.enableEmission = true;
                        attackspark.Play();
                    }
                }));
            }
            else if (evt.currentState == MRRunnerState.RS_BargeLeft_Middle)
            {
                _attackSparkMedTrans.LookAt(_attackSparkMedTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.left : Vector3.right), _mainCameraTransform.rotation * Vector3.up);
                MRTimerEvent.SetTimer(this, _attackDelayTime, new TimerEventCallback(() =>
                {
                    foreach (ParticleSystem attackspark in _attackSparkMed)
                    {
                        attackspark.enableEmission = true;
                        attackspark.Play();
                    }
                }));
            }
            else if (evt.currentState == MRRunnerState.RS_BargeLeft_Huge)
            {
                // The camera now draws only the ultra layer: the main runner, the ultra background
                // and the runner being hit, which is moved onto that layer just below.
                _mainSystemCamera.cullingMask = (1 << _ultraLayer);
                foreach (ParticleSystem ultLayer in _ultraAttackBck)
                {
                    ultLayer.enableEmission = true;
                    ultLayer.Play();
                }
                // The hit runner's whole hierarchy joins the ultra layer. Reset, or that runner's
                // own FX on leaving its huge hurt state, moves it back to the default layer.
                SetLayerRecursively(_controller.HurtingController.gameObject, _ultraLayer);
                // The side effect starts 0.4 seconds later, while the ultra sparks below start at
                // once.
                StartCoroutine(PlayUtrEffect(false));
                _attackSparkUtrTrans.LookAt(_attackSparkUtrTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.left : Vector3.right), _mainCameraTransform.rotation * Vector3.up);
                foreach (ParticleSystem bargeSpark in _attackSparkUtr)
                {
                    bargeSpark.enableEmission = true;
                    bargeSpark.Play();
                }
            }
            else if (evt.currentState == MRRunnerState.RS_BargeRight_Huge)
            {
                foreach (ParticleSystem ultLayer in _ultraAttackBck)
                {
                    ultLayer.enableEmission = true;
                    ultLayer.Play();
                }
                _mainSystemCamera.cullingMask = (1 << _ultraLayer);
                SetLayerRecursively(_controller.HurtingController.gameObject, _ultraLayer);
                StartCoroutine(PlayUtrEffect(true));
                _attackSparkUtrTrans.LookAt(_attackSparkUtrTrans.position + _mainCameraTransform.rotation * (!_scene.IsForward ? Vector3.right : Vector3.left), _mainCameraTransform.rotation * Vector3.up);
                foreach (ParticleSystem bargeSpark in _attackSparkUtr)
                {
                    bargeSpark.enableEmission = true;
                    bargeSpark.Play();
                }
            }
            else if (evt.currentState == MRRunnerState.RS_Jump_High)
            {
                foreach (ParticleSystem _attackEffetJump in _attackEffectJump)
                {
                    _attackEffetJump.enableEmission = true;
                    _attackEffetJump.Play();
                }
            }
            else if (evt.currentState == MRRunnerState.RS_Dash_Prepare)
            {
                
                foreach (ParticleSystem smoke in _dashPrepare)
                {
                    ResumePS(smoke);
                }
            }
            else if (evt.currentState == MRRunnerState.RS_Attack_Front)
            {
                foreach (ParticleSystem _attackFront in _attackFront)
                {
                    ResumePS(_attackFront);
                }
                foreach (ParticleSystem _autoDash in _autoDash)
                {
                    ResumePS(_autoDash);
                }
            }
            else if (evt.currentState == MRRunnerState.RS_Attack_Behind)
            {
                foreach (ParticleSystem _attackBehind in _attackBehind)
                {
                    ResumePS(_attackBehind);
                }
                foreach (ParticleSystem _reverseShot in _reverseShot)
                {
                    ResumePS(_reverseShot);
                }
            }
            else if (evt.currentState == MRRunnerState.RS_BladeStorm)
            {
                // Only the active blade storm clone plays. Element 1 is set to loop, so each clone
                // needs at least two particle systems.
                if (_bladeStormObj.activeSelf)
                {
                    foreach (ParticleSystem ps in _bladeStorm)
                    {
                        _bladeStorm[1].loop = true;
                        ps.gameObject.SetActive(true);
                        ResumePS(ps);
                    }
                    // Two seconds later (four for the large clone), element 0 is paused without
                    // its children.
                    MRTimerEvent.SetTimer(this, 2f, () =>
                    {
                        _bladeStorm[0].Pause(false);
                    });
                }

                if (_bladeStormLargeObj.activeSelf)
                {
                    foreach (ParticleSystem ps in _bladeStormLarge)
                    {
                        _bladeStormLarge[1].loop = true;
                        ps.gameObject.SetActive(true);
                        ResumePS(ps);
                    }
                    MRTimerEvent.SetTimer(this, 4f, () =>
                    {
                        _bladeStormLarge[0].Pause(false);
                    });
                }
            }
            else if (evt.currentState == MRRunnerState.RS_MoveLeft || evt.currentState == MRRunnerState.RS_MoveRight)
            {
                // Uses the first pooled dust clone that has stopped and moves it to the runner.
                // For example, with clones 0 and 1 still playing and clone 2 stopped, clone 2 is
                // used and the loop ends.
                for (int i = 0; i < _changeLineDustList.Count; i++)
                {
                    ParticleSystem changeLineDust = _changeLineDustList[i].GetComponentInChildren<ParticleSystem>();

                    if (changeLineDust.isStopped)
                    {
                        _changeLineDustList[i].transform.position = evt.controller.transform.position;
                        if (!changeLineDust.enableEmission)
                        {
                            changeLineDust.enableEmission = true;
                        }
                        changeLineDust.Play();
                        break;
                    }
                    else if (i == (_changeLineDustList.Count - 1))
                    {
                        // Reached only when the last clone is also still playing. Clone 0 is then
                        // moved and restarted, cutting its current puff short.
                        _changeLineDustList[0].transform.position = evt.controller.transform.position;
                        changeLineDust = _changeLineDustList[0].GetComponentInChildren<ParticleSystem>();
                        changeLineDust.Stop();
                        changeLineDust.Play();
                    }
                }
            }

            // The front and behind attack effects stop when the main runner leaves their states,
            // using StopPS so ResumePS restarts them cleanly next time.
            if (evt.oldState == MRRunnerState.RS_Attack_Front)
            {
                foreach (ParticleSystem _attackFront in _attackFront)
                {
                    StopPS(_attackFront);
                }
                foreach (ParticleSystem _autoDash in _autoDash)
                {
                    StopPS(_autoDash);
                }
            }
            else if (evt.oldState == MRRunnerState.RS_Attack_Behind)
            {
                foreach (ParticleSystem _attackBehind in _attackBehind)
                {
                    StopPS(_attackBehind);
                }
                foreach (ParticleSystem _reverseShot in _reverseShot)
                {
                    StopPS(_reverseShot);
                }
            }
            
            if (evt.oldState == MRRunnerState.RS_Dash_Prepare)
            {
                foreach (ParticleSystem _dashPrepare in _dashPrepare)
                {
                    StopPS(_dashPrepare);
                }
            }
        }

        // This check stands alone, so the if/else chain that follows is still evaluated for the
        // same old state.
        if (evt.oldState == MRRunnerState.RS_Dash1 || evt.oldState == MRRunnerState.RS_StartDash1)
        {
            foreach (ParticleSystem smoke in _dashSmoke0)
            {
                StopPS(smoke);
            }
            if (_controller.isMainRunner == true)
            {
                foreach (ParticleSystem ps in _dashChargeRelease0)
                {
                    StopPS(ps);
                }
            }
        }
        if (evt.oldState == MRRunnerState.RS_Dash2 || evt.oldState == MRRunnerState.RS_StartDash2)
        {
            foreach (ParticleSystem smoke in _dashSmoke1)
            {
                StopPS(smoke);
            }
            if (_controller.isMainRunner == true)
            {
                foreach (ParticleSystem ps in _dashChargeRelease1)
                {
                    StopPS(ps);
                }
            }
        }
        else if (evt.oldState == MRRunnerState.RS_Dash3 ||evt.oldState == MRRunnerState.RS_Barge_Dash ||evt.oldState == MRRunnerState.RS_StartDash3)
        {
            
            // Dash3, StartDash3 and Barge_Dash share smoke group 2, so leaving any of them stops
            // it.
            foreach (ParticleSystem smoke in _dashSmoke2)
            {
                StopPS(smoke);
            }
            if (_controller.isMainRunner == true)
            {
                foreach (ParticleSystem ps in _dashChargeRelease2)
                {
                    StopPS(ps);
                }
            }
        }
        else if (evt.oldState == MRRunnerState.RS_HurtFromLeft_Normal ||evt.oldState == MRRunnerState.RS_HurtFromRight_Normal)
        {
            // Left and right hurt states of the same strength share one collision group, so
            // leaving either side stops it.
            foreach (ParticleSystem ps in _bargeCollision0)
            {
                StopPS(ps);
            }
        }
        else if (evt.oldState == MRRunnerState.RS_HurtFromLeft_Middle ||evt.oldState == MRRunnerState.RS_HurtFromRight_Middle)
        {
            foreach (ParticleSystem ps in _bargeCollision1)
            {
                StopPS(ps);
            }
        }
        else if (evt.oldState == MRRunnerState.RS_HurtFromLeft_Big ||evt.oldState == MRRunnerState.RS_HurtFromRight_Big)
        {
            foreach (ParticleSystem ps in _bargeCollision2)
            {
                StopPS(ps);
            }
            // Leaving a big hit also stops the medium damage splash.
            foreach (ParticleSystem smoke in _damageMediumSplash)
            {
                StopPS(smoke);
            }
        }
        else if (evt.oldState == MRRunnerState.RS_HurtFromLeft_Huge ||
                evt.oldState == MRRunnerState.RS_HurtFromRight_Huge)
        {
            foreach (ParticleSystem ps in _bargeCollision3)
            {
                StopPS(ps);
            }
            // Leaving a huge hit stops the trail even if Update has not yet reached the curve
            // value that ends it.
            foreach (ParticleSystem smoke in _damageLargeTrail)
            {
                StopPS(smoke);
            }

            // A runner other than the main one leaves the ultra layer once the huge hit ends.
            if (!_controller.isMainRunner)
            {
                SetLayerRecursively(_controller.gameObject, _cameraDefaultLayer);
            }
            // Disarms the damage checks before stopping the splash, so Update cannot start it
            // again after the hit is over.
            _checkDamageLrgSplash = false;
            _checkDamageLrgTrail = false;
            foreach (ParticleSystem smoke in _damageLargeSplash)
            {
                StopPS(smoke);
            }
        }
        else if (evt.oldState == MRRunnerState.RS_CollisionFromBack)
        {
            foreach (ParticleSystem ps in _backCollision)
            {
                StopPS(ps);
            }
        }
        else if (evt.oldState == MRRunnerState.RS_BladeStorm)
        {
            foreach (ParticleSystem ps in _bladeStorm)
            {
                ps.Play();
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _bladeStormLarge)
            {
                ps.Play();
                StopPS(ps);
            }
        }
        
        // Any transition into a state other than RS_Charge stops the monster charge. Update starts
        // it again while the main runner holds attack in RS_Charge.
        if (_monsterCharge != null && evt.currentState != MRRunnerState.RS_Charge)
        {
            foreach (ParticleSystem ps in _monsterCharge)
            {
                StopPS(ps);
            }
        }

        // Any transition not into RS_BladeStorm stops both clones. When the old state was
        // RS_BladeStorm this repeats the stop above.
        if (evt.currentState != MRRunnerState.RS_BladeStorm)
        {
            foreach (ParticleSystem ps in _bladeStorm)
            {
                ps.Play();
                StopPS(ps);
            }
            foreach (ParticleSystem ps in _bladeStormLarge)
            {
                ps.Play();
                StopPS(ps);
            }
        }

    }

    /// <summary>
    /// Starts the charge group for the new prepare stage, then stops the one for the old stage. If
    /// both states were the same stage, that group ends stopped. Other prepare states change
    /// nothing.
    /// </summary>
    private void MRPrepareStateEventHandler(object obj, MRPrepareStateEventArg arg)
    {
        switch(arg._currentState)
        {
            case PrepareState.Prepare_DashSmall:
            {
                foreach (ParticleSystem ps in _dashCharge1)
                {
                    ResumePS(ps);
                }
                break;
            }
            case PrepareState.Prepare_DashMedium:
            {
                foreach (ParticleSystem ps in _dashCharge2)
                {
                    ResumePS(ps);
                }
                break;
            }
            case PrepareState.Prepare_DashHeavery:
            {
                foreach (ParticleSystem ps in _dashCharge3)
                {
                    ResumePS(ps);
                }
                break;
            }
        }
        // Stopping comes after starting, so stepping from Small to Medium leaves only charge group
        // 2 running.
        switch (arg._oldState)
        {
            case PrepareState.Prepare_DashSmall:
            {
                foreach (ParticleSystem ps in _dashCharge1)
                {
                    StopPS(ps);
                }
                break;
            }
            case PrepareState.Prepare_DashMedium:
            {
                foreach (ParticleSystem ps in _dashCharge2)
                {
                    StopPS(ps);
                }
                break;
            }
            case PrepareState.Prepare_DashHeavery:
            {
                foreach (ParticleSystem ps in _dashCharge3)
                {
                    StopPS(ps);
                }
                break;
            }
        }
    }
        
    /// <summary>
    /// When the event is for the main runner, all four dash-charge groups stop. The args must be
    /// MRPrepareEventArgs, or the cast gives null and the flag read throws.
    /// </summary>
    private void PrepareEventHandler(object obj, MREventArgs arg)
    {
        MRPrepareEventArgs metarg = arg as MRPrepareEventArgs;

        if(metarg.isMainRunner == true)
        {
            foreach (ParticleSystem ps in _dashCharge0)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _dashCharge1)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _dashCharge2)
            {
                StopPS(ps);
            }

            foreach (ParticleSystem ps in _dashCharge3)
            {
                StopPS(ps);
            }
        }
    }

    /// <summary>
    /// Same pooling as the lane-change branch of the state handler, but placed at the main runner's
    /// position. _mainRunner is set only for the main runner.
    /// </summary>
    public void ChangeLineDustFB()
    {
        // Takes the first stopped clone. If all four are busy, clone 0 is restarted at the new
        // spot.
        for (int i = 0; i < _changeLineDustList.Count; i++)
        {
            ParticleSystem changeLineDust = _changeLineDustList[i].GetComponentInChildren<ParticleSystem>();

            if (changeLineDust.isStopped)
            {
                _changeLineDustList[i].transform.position = _mainRunner.transform.position;
                if (!changeLineDust.enableEmission)
                {
                    changeLineDust.enableEmission = true;
                }
                changeLineDust.Play();
                break;
            }
            else if (i == (_changeLineDustList.Count - 1))
            {
                _changeLineDustList[0].transform.position = _mainRunner.transform.position;
                changeLineDust = _changeLineDustList[0].GetComponentInChildren<ParticleSystem>();
                changeLineDust.Stop();
                changeLineDust.Play();
            }
        }
    }
    /// <summary>
    /// Called each frame for the main runner. The notifier shows while the distance is strictly
    /// between the end and start distances, the race is InRace and the level mode is not Challenge,
    /// TimeAttack or Special. The lane guide uses its own window.
    /// </summary>
    private void DashNotifierEffect()
    {
        if (_dashDistance < StartDashNotifierDistance &&
            _dashDistance > EndDashHideNotDistance &&
            _scene.State == MRRaceState.InRace &&
            _scene.CurrentLevel.Mode != MRMode.Challenge &&
            _scene.CurrentLevel.Mode != MRMode.TimeAttack &&
            _scene.CurrentLevel.Mode != MRMode.Special)
        {
            // The lane guide is in the _dashNotifier array but is left out here by reference, so
            // the rings and the guide can follow different distance windows.
            foreach (ParticleSystem ps in _dashNotifier)
            {
                if (ps != _dashLaneGuide)
                {
                    if (!ps.enableEmission)
                    {
                        ps.enableEmission = true;
                    }
                    if (!ps.isPlaying)
                    {
                        // Play(false) and Stop(false) act on each system alone, not on its
                        // children, because the loop already visits every system in the group.
                        ps.Play(false);
                    }
                }
            }

            if (_dashRings.isPlaying && _dashDistance >= 0)
            {
                // With the defaults this works out to rate = 24 - 1.75d. At d = 10 it gives 6.5
                // per second, moving from 3 at d = 12 to 10 at d = 8.
                _dashRings.emissionRate = _dashRate * _dashDistance + MAX_EMITTER_RATE - _dashRate * EndDashHideNotDistance;
                // Factor = 3 - 0.25d with the defaults, so d = 10 gives 0.5. Multiplying
                // Color.green scales its alpha as well, giving (0, 0.5, 0, 0.5).
                _dashRings.startColor = (_dashColorRate * _dashDistance + 1f - _dashColorRate * EndDashHideNotDistance) * Color.green;
            }
        }
        else
        {
            foreach (ParticleSystem ps in _dashNotifier)
            {
                if (ps != _dashLaneGuide)
                {
                    if (ps.isPlaying)
                    {
                        ps.Stop(false);
                    }
                }
            }
        }

        // The guide window includes its start: with the defaults, distances above 0 and up to 8.
        // It shares the race-state and mode conditions with the notifier.
        if (_dashDistance <= StartDashGuideDistance &&
            _dashDistance > EndDashGuideDistance &&
            _scene.State == MRRaceState.InRace &&
            _scene.CurrentLevel.Mode != MRMode.Challenge &&
            _scene.CurrentLevel.Mode != MRMode.TimeAttack &&
                _scene.CurrentLevel.Mode != MRMode.Special)
        {
            if (!_dashLaneGuide.enableEmission)
            {
                _dashLaneGuide.enableEmission = true;
            }
            if (!_dashLaneGuide.isPlaying)
            {
                _dashLaneGuide.Play(false);
            }
        }
        else
        {
            // Outside the window the guide stops with its children. Emission stays on, so a later
            // Play starts it straight away.
            if (_dashLaneGuide.isPlaying)
            {
                _dashLaneGuide.Stop();
            }
        }
    }

    /// <summary>
    /// Plays the big fireball explosion through ResumePS, so a call while it is already running
    /// does not restart it.
    /// </summary>
    public void PlayFireBallExplostion()
    {
        foreach (ParticleSystem ps in _fireballExplosion)
        {
            ResumePS(ps);
        }
    }

    /// <summary>
    /// Jump version of the notifier. The distance window and the rate and colour formulas match the
    /// dash rings, with red in place of green. It has no separate lane-guide window.
    /// </summary>
    public void JumpNotifierEffect()
    {
        if (_jumpDistance < StartJumpNotifierDistance &&
            _jumpDistance > EndJumpHideNotDistance &&
            _scene.State == MRRaceState.InRace &&
            _scene.CurrentLevel.Mode != MRMode.Challenge &&
            _scene.CurrentLevel.Mode != MRMode.TimeAttack &&
            _scene.CurrentLevel.Mode != MRMode.Special)
        {
            foreach (ParticleSystem ps in _jumpNotifier)
            {
                if (ps != _jumpLaneGuide)
                {
                    if (!ps.enableEmission)
                    {
                        ps.enableEmission = true;
                    }
                    if (!ps.isPlaying)
                    {
                        ps.Play(false);
                    }
                }
            }

            if (_jumpRings.isPlaying && _jumpDistance >= 0)
            {
                // The jump slopes with the defaults match the dash ones, so d = 10 gives 6.5 per
                // second and the colour factor 0.5 gives (0.5, 0, 0, 0.5).
                _jumpRings.emissionRate = _jumpRate * _jumpDistance + MAX_EMITTER_RATE - _jumpRate * EndJumpHideNotDistance;
                _jumpRings.startColor = (_jumpColorRate * _jumpDistance + 1f - _jumpColorRate * EndJumpHideNotDistance) * Color.red;
            }
        }
        else
        {
            foreach (ParticleSystem ps in _jumpNotifier)
            {
                if (ps != _jumpLaneGuide)
                {
                    if (ps.isPlaying)
                    {
                        ps.Stop(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the skill-ready particles and starts the camera blur. The blur transform exists only
    /// for the main runner.
    /// </summary>
    public void PlaySkillReadyEffect()
    {
        if (_skillReady != null)
        {
            foreach (ParticleSystem ps in _skillReady)
            {
                if (!ps.enableEmission)
                {
                    ps.enableEmission = true;
                }
                // Play is called even on systems already playing. Emission is turned on first, in
                // case StopPS had turned it off.
                ps.Play();
            }
        }
        StartSkillReadyCameraBlur();

    }

    /// <summary>
    /// Stops only the particles. The camera blur ends by itself when its timer in
    /// UpdateSkillReadyCameraBlur runs out.
    /// </summary>
    public void StopSkillReadyEffect()
    {
        if (_skillReady != null)
        {
            foreach (ParticleSystem ps in _skillReady)
            {
                StopPS(ps);
            }
        }
    }

    /// <summary>
    /// Restarts the blur ramp from SkillReadyCameraBlurValueMin and writes that value at once, so
    /// the first frame matches the start of the ramp.
    /// </summary>
    public void StartSkillReadyCameraBlur()
    {
        _skillReadyCameraBlurTrans.gameObject.SetActive(true);
        _isSkillReadyCameraBlur = true;
        _curReadyCameraBlurtime = 0.0f;
        _curSkillReadyCameraBlurValue = SkillReadyCameraBlurValueMin;
        // Written to the shared material, so every renderer that uses it sees the same
        // _TextureTime.
        _skillReadyCameraBlurMeshRenderer.sharedMaterial.SetFloat("_TextureTime", _curSkillReadyCameraBlurValue);
    }

    /// <summary>
    /// Stops the ramp and hides the blur. It runs when the ramp ends, and from StopAllRaceParticles
    /// for the main runner.
    /// </summary>
    private void ResetSkillReadyCameraBlur()
    {
        _isSkillReadyCameraBlur = false;
        _curReadyCameraBlurtime = 0.0f;
        _curSkillReadyCameraBlurValue = 0.0f;
        _skillReadyCameraBlurTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called each frame for the main runner. It moves the blur value in a straight line from Min
    /// to Max over SkillReadyCameraBlurTime, then resets once that time is reached.
    /// </summary>
    private void UpdateSkillReadyCameraBlur()
    {
        if (_isSkillReadyCameraBlur)
        {
            _curReadyCameraBlurtime += Time.deltaTime;
            if (_curReadyCameraBlurtime >= SkillReadyCameraBlurTime)
            {
                ResetSkillReadyCameraBlur();
            }
            else
            {
                // With the defaults (1 s, -1 to 1), 0.25 s in gives -1 + 2 × 0.25 = -0.5.
                _curSkillReadyCameraBlurValue = SkillReadyCameraBlurValueMin +
                    (SkillReadyCameraBlurValueMax - SkillReadyCameraBlurValueMin) * (_curReadyCameraBlurtime / SkillReadyCameraBlurTime);
                if (_curSkillReadyCameraBlurValue > SkillReadyCameraBlurValueMax)
                {
                    _curSkillReadyCameraBlurValue = SkillReadyCameraBlurValueMax;
                }
                _skillReadyCameraBlurMeshRenderer.sharedMaterial.SetFloat("_TextureTime", _curSkillReadyCameraBlurValue);
            }
        }
    }

    /// <summary>
    /// Plays every skill-cast particle system through ResumePS.
    /// </summary>
    public void StartSkillCastEffect()
    {
        foreach(ParticleSystem ps in _skillCastParticles)
        {
            ResumePS(ps);
        }
    }
 
    /// <summary>
    /// Per-frame polling in this order: the attack-target highlight for non-main runners, the large
    /// damage smoke, the dash-3 blur, the monster charge and body glow, then the blade storm
    /// position, notifiers, skill blur and start energy bar for the main runner.
    /// </summary>
    private void Update()
    {       
        if (_controller != null && !_controller.isMainRunner)
        {
            // A non-main runner lights up while the main runner's CanBargeLeft or CanBargeRight
            // returns this runner's controller. The _playingAttacked flag limits the work to the
            // frames where that answer changes.
            if (_mainRunnerController.CanBargeLeft() == _controller || _mainRunnerController.CanBargeRight() == _controller)
            {
                if (!_playingAttacked)
                {
                    foreach (ParticleSystem attacked in _canBeAttacked)
                    {
                        ResumePS(attacked);
                    }
                    _playingAttacked = true;
                }     
            }
            else
            {
                if (_playingAttacked)
                {
                    foreach (ParticleSystem attacked in _canBeAttacked)
                    {
                        StopPS(attacked);
                    }
                    _playingAttacked = false;
                }
            }
        }

        if (_checkDamageLrgTrail)
        {
            // The animator parameter Damage_Ult_Curve paces the huge-hit smoke. The trail runs
            // while it is at or below 0.38, then stops and disarms.
            float _normTimer = _controller.RunnerAnimator.GetFloat("Damage_Ult_Curve");

            if (_normTimer <= 0.38f)
            {
                foreach (ParticleSystem smoke in _damageLargeTrail)
                {
                    ResumePS(smoke);
                }
            }
            else if (_normTimer > 0.38f)
            {
                foreach (ParticleSystem smoke in _damageLargeTrail)
                {
                    StopPS(smoke);
                }
                _checkDamageLrgTrail = false;
            }
        }

        if (_checkDamageLrgSplash)
        {
            float _normTimer = _controller.RunnerAnimator.GetFloat("Damage_Ult_Curve");

            // The splash starts once the curve reaches 0.5 and is disarmed right away, so it
            // starts only once per hit. It starts after the trail has ended.
            if (_normTimer >= 0.5f)
            {
                foreach (ParticleSystem smoke in _damageLargeSplash)
                {
                    ResumePS(smoke);
                }
                _checkDamageLrgSplash = false;
            }
        }

        // IsBreakDash freezes the blur timer without cancelling it. The value goes through
        // .material, the renderer's own instance. _enableBlur is only set for the main runner.
        if (_enableBlur && !_controller.IsBreakDash)
        {
            _dash3CameraBlurTime += Time.deltaTime;
            _cameraRender.material.SetFloat("_TextureTime", _dash3CameraBlurTime);
            // After one second the blur switches off and the overlay is hidden until the next
            // Dash3.
            if (_dash3CameraBlurTime >= 1.0f)
            {
                _enableBlur = false;
                _cameraRender.enabled = false;
            }
        }
        if (_controller != null)
        {
            if (_monsterCharge != null)
            {
                // Plays the charge only while the main runner holds attack in RS_Charge. ResumePS
                // keeps the running systems from restarting every frame.
                if (_controller.isMainRunner && _controller.IsHoldAttack &&
                    _controller.State == MRRunnerState.RS_Charge)
                {
                    foreach (ParticleSystem chargeParticle in _monsterCharge)
                    {
                        if (!chargeParticle.enableEmission)
                        {
                            chargeParticle.enableEmission = true;
                        }
                        ResumePS(chargeParticle);
                    }
                }
                else if (_controller.isMainRunner && !_controller.IsHoldAttack ||
                        _controller.State != MRRunnerState.RS_Charge || _scene.State != MRRaceState.InRace)
                {
                    // The condition above groups as (main and not holding) or not in RS_Charge or
                    // race not InRace. Any of these stops the charge particles that are still
                    // playing.
                    foreach (ParticleSystem chargeParticle in _monsterCharge)
                    {
                        if (chargeParticle.isPlaying)
                        {
                            StopPS(chargeParticle);
                        }
                    }
                }
            }
            if (_skillReadyBody != null)
            {
                if (_skillReadyBody.isPlaying)
                {
                    // The body glow follows the main runner controller's AllCrlObj while it plays,
                    // instead of staying where its parent put it.
                    _skillReadyBody.transform.position = _mainRunnerController.AllCrlObj.transform.position;
                }
            }
        }
        if (_controller != null && _controller.isMainRunner)
        {
            // Both clones share the controller's parent, so copying the local position keeps them
            // on the runner whether or not they are active.
            _bladeStormObj.transform.localPosition = _controller.transform.localPosition;
            _bladeStormLargeObj.transform.localPosition = _controller.transform.localPosition;

            if (_controller.State == MRRunnerState.RS_BladeStorm)
            {
                bool isPause = false;
                if (_bladeStormObj.activeSelf)
                {
                    foreach (ParticleSystem ps in _bladeStorm)
                    {
                        if (ps.time > ps.duration * 0.9f)
                        {
                            isPause = true;
                            break;
                        }
                    }
                }
                if (_bladeStormLargeObj.activeSelf)
                {
                    foreach (ParticleSystem ps in _bladeStormLarge)
                    {
                        if (ps.time > ps.duration * 0.9f)
                        {
                            isPause = true;
                            break;
                        }
                    }
                }
            }

            // The notifiers and the skill-ready blur run only for the main runner, the only one
            // with those objects.
            DashNotifierEffect();
            JumpNotifierEffect();

            UpdateSkillReadyCameraBlur();
        }
        
        // The start bar runs for the main runner after _enableStartBar is set and once the scene
        // state's enum value is past Start.
        if(_controller != null && _controller.isMainRunner == true && _enableStartBar == true && _scene.State > MRRaceState.Start)
        {
            // While the countdown or the main runner is active, the bar is shown, its texture
            // follows the stage value and one level effect plays.
            if(_prepareGame.ActiveCountDown == true || _prepareGame.ActiveMainRunner == true)
            {
                //Mesh Activate Check
                if(_startEnergyBar.gameObject.activeSelf == false)
                {
                    // On the first frame the bar is shown, its flash time is set from
                    // STARTBARFLASHTIME.
                    _startEnergyBar.gameObject.SetActive(true);
                    _startBarRender.material.SetFloat("_FlashTime", STARTBARFLASHTIME);
                }

                //StartBar TextureTime Value
                _currentBarPercent = _prepareGame.CurrentStageBar / _prepareGame.PrepareStage;
                // The texture value comes from the table entry at the rounded-up stage. For
                // example, CurrentStageBar 2.3 reads entry 3. A zero bar writes 0 instead.
                if(_currentBarPercent != 0)
                {
                    int temp = Mathf.CeilToInt(_prepareGame.CurrentStageBar);
                    _startBarRender.material.SetFloat("_TextureTime", _prepareGame.BarTextureTimeValue[temp]);
                }
                else
                {
                    _startBarRender.material.SetFloat("_TextureTime", 0);
                }

                //StartBar Particle level Activate
                for(int i = 0 ; i < _levels.Length; i++)
                {
                    // Only the level at the whole part of the stage plays. For 2.3 that is level
                    // 2, and a stage of exactly 0 plays none.
                    if(i == Mathf.FloorToInt(_prepareGame.CurrentStageBar) && _prepareGame.CurrentStageBar != 0)
                    {
                        foreach (ParticleSystem levelPS in _levels[i])
                        {
                            ResumePS(levelPS);
                        }
                    }
                    else
                    {
                        foreach (ParticleSystem levelPS in _levels[i])
                        {
                            StopPS(levelPS);
                        }
                    }
                }
            }
            else
            {
                // After the countdown, if the bar is showing and the player has held once, the
                // result effect plays, the level effects stop and the bar flashes until its timer
                // runs out.
                if(_startEnergyBar.gameObject.activeSelf == true && _prepareGame.HoldOnce == true)
                {
                    // The result slot is the bar fraction scaled to 7 and clamped to 0 to 6. A
                    // fraction of 0.5 gives 3, and a full bar gives 7, clamped to 6.
                    int temp = Mathf.FloorToInt(Mathf.Clamp(_currentBarPercent * 7, 0, 6));

                    foreach (ParticleSystem resultPS in _results[temp])
                    {
                        ResumePS(resultPS);
                    }
                    foreach (ParticleSystem[] levelPS in _levels)
                    {
                        foreach (ParticleSystem level in levelPS)
                        {
                            StopPS(level);
                        }
                    }

                    //Start Flash
                    _startBarFlashTime -= Time.deltaTime;
                    // Turns the remaining time into a sawtooth. For example, 0.9 s gives (90 % 25)
                    // / 25 = 0.6, and the value falls from 1 toward 0 every 0.25 s.
                    _startBarRender.material.SetFloat("_FlashTime", (_startBarFlashTime * 100) % 25 / 25);
                    if (_startBarFlashTime < 0)
                    {
                        // Once the flash time drops below zero, the scaler starts and
                        // _enableStartBar is cleared, so this block stops running.
                        _scaler.StartScale();
                        _enableStartBar = false;
                    }
                }
            }
        }
    }    
}//End of Class
