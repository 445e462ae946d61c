using UnityEngine;

/// <summary>
/// 将金币/红包标记为可删除
/// </summary>
public class MRMarkForDelete : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
