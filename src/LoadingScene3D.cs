/*
 * Shows the selected monster running into a teleport gate while the next scene, Global.loadName,
 * loads in the background with activation held back. Start picks the helper or the player's own
 * monster, starts changeMonsterStand and begins the async load. The coroutine spawns and equips
 * the model, then tweens its stand box forward by moveDistance. Update watches the box's local z
 * to fire the teleport particles and the fade-in animation and calls onMonsterRunOver once the run
 * is over. That call fades to white, and loadScene waits effectTime before letting the new scene
 * activate.
 */
using UnityEngine;
using System.Collections;

public class LoadingScene3D : MonoBehaviour
{
	private float time = 0f;

	public float moveDistance = 10f;

	public float effectDistance = 8f;

	public float jumpDistance = 7f;

	/// <summary>
	/// 0.95 seconds, waited in loadScene before the loaded scene may activate.
	/// </summary>
	private float effectTime = 950f/1000;

	public float moveTime = 0.3f;

	/// <summary>
	/// Countdown that starts at the jump point; when it reaches zero, onMonsterRunOver runs even if
	/// the tween has not finished.
	/// </summary>
	private float jumpTime = 1f;

	private GameObject cameraGO;

	private GameObject _monsterStandBox;

	private GameObject _monsterStand;

	private MRRunnerEquipment equip;

	private Animator _monsterAnimator;

	private Animation _doorAnimator;

	private ParticleSystem[] teleportParticles;

	private ParticleSystem[] doorParticles;

	private bool isEffectPlayed = false;

	private float effectZ;

	private bool isJumped = false;

	private float jumpZ;

	private MRFadeInOut fadeInOut;

	// Use this for initialization
	void Start ()
	{ 
		GameObject mdata = Singleton<MRData>.Instance.gameObject;
		_monsterStandBox = MRSceneObj.Instance.Find ("MonsterPosition");
		_monsterStand = null;
		GameObject teleportParticle = MRSceneObj.Instance.Find ("PFX_Teleport"); 
		teleportParticles = teleportParticle.GetComponentsInChildren<ParticleSystem> ();
		GameObject fxDoorParticle = MRSceneObj.Instance.Find ("FX_LoadingGate_Blue");
		doorParticles = fxDoorParticle.GetComponentsInChildren<ParticleSystem> ();
		GameObject animatorDoor = MRSceneObj.Instance.Find ("Loading_Main");
		_doorAnimator = animatorDoor.GetComponent<Animation> ();
		GameObject mygameObject = MRSceneObj.Instance.Find ("GO_FadeInOut");
		fadeInOut = mygameObject.GetComponent<MRFadeInOut> ();
		fadeInOut._alphaFadeValue = 1f;
		fadeInOut.FadeOut ();
		
		// Global.InGameSelectMonster stores the full monster ID while changeMonsterStand takes an
		// index relative to Global.MONSTER_INDEX_START, so the helper branch subtracts the offset
		// and the own-character branch adds it.
		if (Global.UseHelpMonster) {
			Global.InGameSelectMonster = Singleton<MRData>.Instance.UserProfile.CharacterProfile.HelpMonsterProfile.MonsterID;
			StartCoroutine (changeMonsterStand (Global.InGameSelectMonster - Global.MONSTER_INDEX_START));
		} else {
			Global.InGameSelectMonster = Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START;
			StartCoroutine (changeMonsterStand (Singleton<MRData>.Instance.UserProfile.SelectedCharacterId));
		}
			
		cameraGO = MRSceneObj.Instance.Find("backgroundCamera");
		MRAudioManager.Instance.playSound (SoundType.Sound_UI_Loading, cameraGO);
		async = Application.LoadLevelAsync (Global.loadName);
		// Held back so the new scene appears only when loadScene sets allowSceneActivation after
		// the effect.
		async.allowSceneActivation = false;
	}

	#region loading
	private IEnumerator changeMonsterStand (int index)
	{
		if (index < 0)
			yield return 0;

		if (_monsterStand != null) {
			DestroyObject (_monsterStand);
			_monsterStand = null;
		}
		MonsterInfo info = MonsterInfoMgr.GetInstance().getInfoById(index+Global.MONSTER_INDEX_START);

		MRMonsterProfile monsterProfile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (index + Global.MONSTER_INDEX_START);
		string characterName = null;
		// Uses the profile's chosen model variant when it falls inside ModelList; otherwise it
		// falls back to info.Model.
		if (info.ModelList.Length > monsterProfile.MonsterModel) {
			characterName = info.ModelList [monsterProfile.MonsterModel];
		} else {
			characterName = info.Model;
		}
		GameObject loadPrefab = (Singleton<CALVINEX.MRAssetManager>.Instance.Load (characterName) as GameObject);
		
		if (loadPrefab == null) {
			loadPrefab = (Singleton<CALVINEX.MRAssetManager>.Instance.Load (characterName) as GameObject);
		}
		// Yielding a plain object waits one frame before the coroutine goes on.
		yield return loadPrefab;
		_monsterStand = GameObject.Instantiate (loadPrefab) as GameObject;
		yield return _monsterStand;
		GameObject warningTip = MRHelper.FindInChildren (_monsterStand, "WarningTip");
		if (warningTip != null) {
			MRHelper.MRHideController (warningTip);
		}
		
		// Parented at the box's origin so the box's tween carries the model.
		_monsterStand.transform.parent = _monsterStandBox.transform;
		
		_monsterStand.transform.localPosition = new Vector3 (0, 0, 0);
		_monsterStand.transform.localRotation = new Quaternion (0, 0, 0, 0);
		
		_monsterStand.transform.localScale = new Vector3 (1, 1, 1);
		
		UpdateMonsterEquipment ();
		
		_monsterAnimator = _monsterStand.GetComponentInChildren<Animator> ();
		
		_monsterAnimator.SetBool ("RS_Running", true);
		// The thresholds are local z values taken from the box's start. With the defaults and a
		// box starting at z 0, the fade-in animation triggers past 7, the particles past 8, and
		// the tween moves the box to 10 in 0.3 seconds; the tween's onComplete then calls
		// onMonsterRunOver.
		effectZ = _monsterStandBox.transform.localPosition.z + effectDistance;
		jumpZ = _monsterStandBox.transform.localPosition.z + jumpDistance;	
		iTween.MoveTo (_monsterStandBox, iTween.Hash ("easeType", iTween.EaseType.linear, "time", moveTime, "delay", 0, 
                                           "position", new Vector3 (_monsterStandBox.transform.localPosition.x, _monsterStandBox.transform.localPosition.y, _monsterStandBox.transform.localPosition.z + moveDistance), "islocal",true,
                                           "onComplete", "onMonsterRunOver", "onCompleteTarget", this.gameObject));
		
	}
	/// <summary>
	/// Makes onMonsterRunOver one-shot, since it is reached from the tween's completion and also
	/// from Update on every frame after the jump.
	/// </summary>
	private bool isFadeIn = false;

	public void onMonsterRunOver ()
	{
		// Plays the enter sound, hides the model, fades to the white sprite with its label, and
		// starts the timed scene activation.
		if (!isFadeIn) {
			MRAudioManager.Instance.playSound (SoundType.Sound_Level_Enter, cameraGO);
			MRHelper.MRHideController (_monsterStand);
			fadeInOut.FadeIn ();
			isFadeIn = true;
			fadeInOut.ShowLabel (true);
			fadeInOut._useWhiteSprite = true;
			StartCoroutine (loadScene ());
		}
	}
	
	private AsyncOperation async;

	private void changeLevel ()
	{
		async.allowSceneActivation = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!isEffectPlayed) {
			Vector3 pos = _monsterStandBox.transform.localPosition;
			if (pos.z > effectZ) {
				isEffectPlayed = true;
				foreach (ParticleSystem p in teleportParticles) {
					p.Play ();
				}
			}	
		}	
		if (!isJumped) {
			Vector3 position = _monsterStandBox.transform.localPosition;
			if (position.z > jumpZ) {
				isJumped = true;
				_monsterAnimator.SetBool ("RS_Fade_In", true);
			}	
		}
		if (isJumped) {
			// Keeps counting down each frame after the jump; once isFadeIn is set, later calls to
			// onMonsterRunOver return at once.
			jumpTime -= Time.deltaTime;
			if (_monsterStandBox.transform.localPosition.z > moveDistance || jumpTime <= 0f) {
				onMonsterRunOver ();
			}
		}	
	}

	private IEnumerator loadScene ()
	{// consume effect 's time.
		yield return new WaitForSeconds (effectTime);
		async.allowSceneActivation = true;
		// Global.FadeReset is set for every mode except Boss.
		if(Global.selectedLevel.Mode !=MRMode.Boss){
			Global.FadeReset=true;
		}
		yield return async;
	}

	private void InitShader ()
	{
		if (Global.loadName == "MonsterSelection2") {
			MRHelper.warmUpAllCharacterShader ();
		} else {
			string type = Global.loadName.Substring (0, 5);
			if (type == "Track") {
				MRHelper.warmUpLevelShader (Global.selectedLevel);
			}
		}
		_doorAnimator.Stop ();
		foreach (ParticleSystem p in doorParticles) {
			p.Stop ();
		}
	}
	#endregion
	/// <summary>
	/// Reuses an MRRunnerEquipment already on the model, or adds one and runs its MRStart, before
	/// applying the items.
	/// </summary>
	public void UpdateMonsterEquipment ()
	{
			equip=_monsterStand.GetComponentInChildren<MRRunnerEquipment>();
			if(equip==null){
				equip=_monsterStand.AddComponent<MRRunnerEquipment>();
				equip.MRStart();
			}
			SetDefaultMonsterEquipment ();
	}
	
	/// <summary>
	/// A helper monster takes the items from its profile's equip list. The player's own monster
	/// checks every shop item against the selected character's ID and applies only those in the
	/// EQUIP state.
	/// </summary>
	private void SetDefaultMonsterEquipment ()
	{
		if (Global.UseHelpMonster) {
			foreach (MRItemShopProfile pr in Singleton<MRData>.Instance.UserProfile.CurHelpMonsterProfile.equipItems) {
				if (pr != null) {
					ShopInfo shopinfo = ShopInfoMgr.GetInstance ().getInfoById (pr.id);
					RefreshMosnter (shopinfo.Id, shopinfo.Type);
				}
			}
		} else {
			foreach (ShopInfo info in ShopInfoMgr.GetInstance().Infos.Values) {
				MRItemShopProfile pr = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile (Singleton<MRData>.Instance.UserProfile.SelectedCharacterId + Global.MONSTER_INDEX_START, info.Id);
				if (pr != null) {
					if (pr.ItemState == ItemState.EQUIP) {
						RefreshMosnter (info.Id, info.Type);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Passes the equipment component, item id and item type on to MRShopUIItem.RefreshMosnter.
	/// </summary>
	private void RefreshMosnter (int index, ShopEnum _shopEnum)
	{
		MRShopUIItem.RefreshMosnter(equip, index, _shopEnum);
	}
}
