/*
 * Switches the scene between two groups of objects. SetNormalAssets shows NormalAssets and hides
 * SkyModeAssets, and SetSkyModeAssets does the reverse. The instance that last ran Awake is
 * reachable through Instance until it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景资源管理，用于分帧场景中进行Mode切换
/// </summary>
public class MRModeAssets : MonoBehaviour {
	
	public List<GameObject> NormalAssets = new List<GameObject>();
	public List<GameObject> SkyModeAssets = new List<GameObject>();

	private static MRModeAssets instance = null;
	public static MRModeAssets Instance {
		get {return instance;}
	}
	
	private void Awake () {
		instance = this;
	}
	
	void OnDestroy () {
		instance = null;
	}


    public void Start() {
        // When no sky objects were assigned, the first object named SkyMode that is found is used.
        // FindObjectsOfType skips inactive objects, so that object must be active at Start.
        if (SkyModeAssets.Count <= 0)
        {
            Transform[] trans = FindObjectsOfType<Transform>();
            for (int i = 0; i < trans.Length; i++)
            {
                if (trans[i].name == "SkyMode")
                {
                    SkyModeAssets.Add(trans[i].gameObject);
                    break;
                }
            }
        }
    }
	
	// 设置Mode
	public void SetNormalAssets()
	{
		for(int i = 0; i < NormalAssets.Count; ++i)
		{
			if(!NormalAssets[i].activeSelf){
				NormalAssets[i].SetActive(true);
			}
		}
		for(int i = 0; i < SkyModeAssets.Count; ++i)
		{
			if(SkyModeAssets[i].activeSelf){
				SkyModeAssets[i].SetActive(false);
			}
		}
	}
	
	public void SetSkyModeAssets()
	{
		for(int i = 0; i < NormalAssets.Count; ++i)
		{
			if(NormalAssets[i].activeSelf){
				NormalAssets[i].SetActive(false);
			}
		}
		for(int i = 0; i < SkyModeAssets.Count; ++i)
		{
			if(!SkyModeAssets[i].activeSelf){
				SkyModeAssets[i].SetActive(true);
			}
		}
	}
	
}
