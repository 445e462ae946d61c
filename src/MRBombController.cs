/*
 * Builds a bomb pickup on a track and switches its model, fire, explosion and animation effects as
 * it arms, glows and explodes. CreateBomb instantiates the bomb model and a separate explosion
 * effect as children. It caches their particle systems and the child Animation, and attaches an
 * MRBombTrigger to the model. SetEffect rearms the bomb and passes the track line to that trigger,
 * which calls Glow and then Explode while the race runs. Reset puts the flags and effects back to
 * the unarmed state, and MRStart places the object along its track line.
 */
using UnityEngine;
using CALVINEX;

public class MRBombController : MonoBehaviour
{
	public int TrackId;
	public float Length;
	public float TriggerLength;
	
	public StageObjectType type = StageObjectType.PICKUP_Bomb;
	private Animation _animation;
	
	private MRRunner _runner;
	
	private float _glowPosition;
	private float _explodePosition;
	
	private bool _isGlowed;
	private bool _isExploded;
	
	private ParticleSystem[] _fireFx;
	private ParticleSystem[] _explosionFx;
	private Bounds _bombBounds;
	
	//炸弹渲染对象
	private GameObject _bombrender;
	
	//炸弹爆炸特效
	private GameObject _bombExplosion;
	private StageObjectInfo _info;
		
	public Bounds BombBounds
	{
		get
		{
			return _bombBounds;
		}
	}
	
	public void MRStart()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		GameObject prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if(prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		_bombrender = GameObject.Instantiate(prefab) as GameObject;
	    _bombrender.transform.parent = transform;
		_bombrender.transform.localPosition = Vector3.zero;
		_bombrender.transform.localRotation = Quaternion.identity;
	    _explosionFx = GetComponentsInChildren<ParticleSystem>();
		// These bounds sit half a unit above the local origin. CreateBomb and SetEffect replace
		// them with a box of the same size centred on the object's world position.
		_bombBounds = new Bounds(new Vector3(0, 0.5f, 0), new Vector3(1, 1, 2));

		MRTrackLine _line = MRScene.Instance.GetTrackLine(TrackId);
		MRMoveUtility _bombUtility = null;
		_bombUtility = new MRMoveUtility(transform, _line.StartPoint, TrackId);
		MRTrackSpline _spline = _line.TrackSpline;
		// Moves the object from the line's start point by Length + TriggerLength. For example,
		// Length 20 and TriggerLength 5 put it 25 units along the line.
		MRHelper.ForwardInTrackLine(_bombUtility,_line,Length+TriggerLength,true);
	}
	
	public void Reset()
	{
		// Stopping and clearing the explosion particles means a later Explode replays them from
		// the start. Reset relies on CreateBomb having set _animation and _bombrender.
		foreach(ParticleSystem fx in _explosionFx)
		{
			fx.Stop();
			fx.Clear();
		}
		_animation.Stop();
		_isGlowed = false;
		_isExploded = false;
		_bombrender.GetComponent<MRBombTrigger>().Reset();
		_bombrender.SetActive(true);
	}
	
	//爆炸
	public void Explode()
	{
		// The explosion particles play at most once per arming, and only after Glow has run. The
		// model is hidden on every call, even when the particles do not play.
		if (!_isExploded && _isGlowed)
		{
			_isExploded = true;
			foreach(ParticleSystem fx in _explosionFx)
			{
				fx.Play();
			}
		}
		_bombrender.SetActive(false);
	}
	
	//发光
	public void Glow()
	{
		if(!_isGlowed)
		{
			_isGlowed = true;
		}
	}
	
	public void CreateBomb()
	{
		_info = StageObjectInfoMgr.GetInstance().GetInfoByType(type);
		GameObject prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		if(prefab == null)
		{
			prefab = Singleton<MRAssetManager>.Instance.Load(_info.Prefab) as GameObject;
		}
		GameObject bomb_fx = Singleton<MRAssetManager>.Instance.Load(_info.Pickup_fx) as GameObject;
		_bombrender = GameObject.Instantiate(prefab) as GameObject;
	    _bombrender.transform.parent = transform;
		_bombrender.transform.localPosition = Vector3.zero;
		_bombrender.transform.localRotation = Quaternion.identity;
		
		_bombExplosion = GameObject.Instantiate(bomb_fx) as GameObject;
		_bombExplosion.transform.parent = transform;
		_bombExplosion.transform.localPosition = Vector3.zero;
		_bombExplosion.transform.localRotation = Quaternion.identity;
		
		// Fire effects come from the model, while explosion effects come from a separate instance.
		// This lets Explode hide the model without hiding the explosion.
		_fireFx = _bombrender.GetComponentsInChildren<ParticleSystem>();
		_explosionFx = _bombExplosion.GetComponentsInChildren<ParticleSystem>();
		
		_animation = gameObject.GetComponentInChildren<Animation>();
		_animation.Stop();
		_bombBounds = new Bounds(gameObject.transform.position, new Vector3(1,1,2));
		MRBombTrigger trigger = _bombrender.AddComponent<MRBombTrigger>();
		trigger.CreateBombTrigger();
	}
	
	public void SetEffect(MRTrackLine line)
	{
		Reset();
		_animation.Play();
		foreach(ParticleSystem fx in _fireFx)
		{
			fx.Play();
		}
		foreach(ParticleSystem fx in _explosionFx)
		{
			fx.Stop();
		}
		// The bounds are recomputed at the current position before the trigger's SetEffect copies
		// them, so the trigger tests against where the bomb is now.
		_bombBounds = new Bounds(gameObject.transform.position, new Vector3(1,1,2));
		
		{
			MRBombTrigger trigger = _bombrender.GetComponent<MRBombTrigger>();
			trigger.SetEffect(line);
		} 
	}
}
