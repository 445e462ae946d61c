/*
 * Places a slow zone on a track and, for vine zones, runs a plant animation cycle from idle
 * through grow to explode. MRStart or CreateSlowZone loads the visual and, only when the prefab's
 * affector is Vines, caches the animator, puddle particles, slowdown factor and type. Otherwise
 * _affectorType keeps its default Weed and every vine method does nothing. CreateSlowZone also
 * finds the puddle child and attaches an MRVineTrigger, which Reset and SetEffect rely on. Glow
 * must precede Explode, and Update clears each animator bool once its state is entered.
 */
using System;
using CALVINEX;
using UnityEngine;

public class MRSlowZoneController : MonoBehaviour
{
	public StageObjectType type = StageObjectType.SLOWZONE_Vine;

	private Animator _animator;
	private MRSpeedAffector _affector;
	private MRRunner _runner;
	private float _glowPosition;
	private float _explodePosition;
	private bool _isGlowed;
	private bool _isExploded;
	private ParticleSystem[] _explodeFX;
	private float _slowDownFactor;
	private AffectorType _affectorType;
	private GameObject _slowRender;
	GameObject _slowZonePuddle;

	private StageObjectInfo _info;
	public int TrackId;
	public float Length;
	public float TriggerLength;

	public MRSpeedAffector SpeedAffector
	{
		get { return _affector; }
	}

	public void MRStart()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		var prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if (prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_slowRender = (GameObject) UnityEngine.Object.Instantiate(prefab);
		_slowRender.transform.parent = this.transform;
		_slowRender.transform.localPosition = Vector3.zero;
		_slowRender.transform.localRotation = Quaternion.identity;
		this._affector = this.GetComponentInChildren<MRSpeedAffector>();
		// Vine handling keys off the type set on the prefab's affector, not on the type field.
		if (_affector.affectType == AffectorType.Vines)
		{
			this._animator = this.GetComponentInChildren<Animator>();
			this._explodeFX = MRHelper.FindInChildren(this.transform.gameObject, "Trk05_SlowZonePuddleFX", false)
				.GetComponentsInChildren<ParticleSystem>();
			// Factor and type are saved so Explode can write them back onto the affector.
			this._slowDownFactor = this._affector.affectFactor;
			this._affectorType = this._affector.affectType;
		}

		MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
		MRTrackSpline spline = line.TrackSpline;
        MRMoveUtility util = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
        MRHelper.ForwardInTrackLine(util, line, Length + TriggerLength, true);
    }
    
    public void RandomReset()
	{
		MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
		MRTrackSpline spline = line.TrackSpline;
		MRMoveUtility util = new MRMoveUtility(this.transform, line.StartPoint, TrackId);
		MRHelper.ForwardInTrackLine(util, line, Length + TriggerLength, true);
		Reset();
	}
	
	public void Reset()
	{
		if (_affectorType == AffectorType.Vines)
		{
			// Returns the plant to idle and stops and clears any explosion particles.
			this._animator.SetBool("PlantIdle", true);
			this._animator.SetBool("PlantGrow", false);
			this._animator.SetBool("PlantExplode", false);
			this._animator.SetBool("PlantGrowIdle", false);
			foreach (var p in _explodeFX)
			{
				p.Stop();
				p.Clear();
			}
			this._isGlowed = false;
			this._isExploded = false;
			// Needs _slowZonePuddle, which only CreateSlowZone assigns.
			_slowZonePuddle.GetComponent<MRVineTrigger>().Reset();
		}
	}

	public void Explode()
	{
		if (_affectorType == AffectorType.Vines)
		{
			// Explodes at most once per Reset, and only after Glow has run.
			if (this._isExploded == false && this._isGlowed)
			{
				this._animator.SetBool("PlantExplode", true);
				this._isExploded = true;
				foreach (var p in _explodeFX)
				{
					p.Play();
				}
				// Writes the cached factor and type back onto the affector.
				this._affector.affectFactor = this._slowDownFactor;
				this._affector.affectType = this._affectorType;
			}
		}
		
	}

	public void Glow()
	{
		if (_affectorType == AffectorType.Vines)
		{
			if (_isGlowed == false)
			{
				this._isGlowed = true;
				this._animator.SetBool("PlantGrow", true);
			}
		}
		
	}

	public void CreateSlowZone()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		var prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if (prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_slowRender = (GameObject) UnityEngine.Object.Instantiate(prefab);
		_slowRender.transform.parent = this.transform;
		_slowRender.transform.localPosition = Vector3.zero;
		_slowRender.transform.localRotation = Quaternion.identity;
		this._affector = this.GetComponentInChildren<MRSpeedAffector>();
		if (_affector.affectType == AffectorType.Vines)
		{
			this._animator = this.GetComponentInChildren<Animator>();
			this._explodeFX = MRHelper.FindInChildren(this.transform.gameObject, "Trk05_SlowZonePuddleFX", false)
				.GetComponentsInChildren<ParticleSystem>();
			this._slowDownFactor = this._affector.affectFactor;
			this._affectorType = this._affector.affectType;
		}

		// The same child that holds the explosion particles receives the vine trigger.
		_slowZonePuddle = MRHelper.FindInChildren(this.transform.gameObject, "Trk05_SlowZonePuddleFX", false);
		MRVineTrigger vineTrigger = _slowZonePuddle.AddComponent<MRVineTrigger>();
		vineTrigger.CreateVineTrigger();
	}
	
	public void SetEffect(MRTrackLine line)
	{
		// Reset runs before the trigger gets the new line, so the plant starts from idle.
		Reset();
		_slowZonePuddle.GetComponent<MRVineTrigger>().SetEffect(line);
	}

	void Update()
	{
		if (_affectorType == AffectorType.Vines)
		{
			AnimatorStateInfo stateinfo = this._animator.GetCurrentAnimatorStateInfo(0);
			// Each bool is cleared once the animator reaches its state, so setting a bool fires
			// its transition once.
			if (stateinfo.nameHash == Animator.StringToHash("Base Layer.PlantIdle"))
			{
				this._animator.SetBool("PlantIdle", false);
			}
			AnimatorStateInfo stateGrow = this._animator.GetCurrentAnimatorStateInfo(0);
			if (stateGrow.nameHash == Animator.StringToHash("Base Layer.PlantGrow"))
			{
				this._animator.SetBool("PlantGrow", false);
			}
			else
			{
				AnimatorStateInfo stateInfo = this._animator.GetCurrentAnimatorStateInfo(0);
				if (stateInfo.nameHash == Animator.StringToHash("Base Layer.PlantGrowIdle"))
				{
					this._animator.SetBool("PlantGrowIdle", false);
				}
				else if (this._animator.GetCurrentAnimatorStateInfo(0).nameHash ==
				         Animator.StringToHash("Base Layer.PlantExplode"))
				{
					this._animator.SetBool("PlantExplode", false);
				}
			}
		}
	}
}
