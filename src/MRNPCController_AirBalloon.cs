/*
 * Keeps a pool of air balloons under this object and streams them toward the camera during sky
 * mode. MRStart must run first: it loads the prefab once, makes _count hidden copies with an
 * MRNPC_AirBalloon component, and then hides the controller itself. Reset, also reached through
 * StartSpawn, shows the controller, hides every balloon and clears the counters. After that, each
 * unpaused Update walks the pool, moving active balloons back and respawning inactive ones while
 * fewer than _spawnCount are out.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRNPCController_AirBalloon : MonoBehaviour
{
	public List<GameObject> _allAir = new List<GameObject> ();
	public int _count = 10;

	public int _spawnCount = 6;
	private int _spawnCountCurrent = 0;
	private int _spawnIndex = 0;

	private const float MINPOSITIONZ = 70f;

	public Vector3 _initPos = new Vector3(0, 90f, 150f);
	public float _speed = 20f;
	private Vector3 _offset = new Vector3(15f, 20f, 30f);

	private bool _start = false;

	public void MRStart()
	{
		GameObject prefab = Singleton<CALVINEX.MRAssetManager>.Instance.Load ("A_Npc_AirBalloon") as GameObject;
		for (int i = 0; i < _count; ++i) {
			GameObject go = GameObject.Instantiate<GameObject> (prefab);
			go.transform.parent = this.transform;
			go.AddComponent<MRNPC_AirBalloon> ();
			go.SetActive(false);
			_allAir.Add (go);
		}

		this.gameObject.SetActive (false);
	}

	public void Reset()
	{
		this.gameObject.SetActive (true);
		foreach (GameObject go in _allAir) {
			go.SetActive (false);
		}

		_spawnCountCurrent = 0;
		_spawnIndex = 0;

		_start = true;
	}

	public void StartSpawn()
	{
		Reset ();
	}

	void UpdatePos()
	{
		if (!_start || !MRScene.Instance._skyModeStart) {
			return;
		}

		for (int i = 0; i < _allAir.Count; ++i) {
			GameObject go = _allAir [i];
			if (go.activeSelf) {
				// A balloon past MINPOSITIONZ is hidden and frees one spawn slot, so a later frame
				// can reuse it.
				if (go.transform.localPosition.z < MINPOSITIONZ) {
					go.SetActive (false);
					_spawnCountCurrent -= 1;
				} else {
					go.transform.position += Time.deltaTime * _speed * Vector3.back;
				}
			} else {
				if (_spawnCountCurrent < _spawnCount) {
					_spawnIndex += 1;
					_spawnCountCurrent += 1;
					go.SetActive (true);
					// _spawnIndex only grows until Reset, so each spawn starts further out. With
					// the defaults, the third spawn centres at z = 150 + 30 × 3 = 240 and is
					// jittered by up to ±30.
					go.transform.position = _initPos + new Vector3 (Random.Range (-_offset.x, _offset.x), Random.Range (-_offset.y, _offset.y), _offset.z * _spawnIndex + Random.Range (-_offset.z, _offset.z));

					TweenScale tweenScale = go.GetComponent<TweenScale> ();
					tweenScale.ResetToBeginning ();
					tweenScale.PlayForward ();
				}
			}
		}
	}

	void Update()
	{
		if (MRScene.Instance != null && MRScene.Instance.GamePause) {
			return;
		}
		UpdatePos ();
	}
}
