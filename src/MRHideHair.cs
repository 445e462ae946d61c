using UnityEngine;

/// <summary>
/// 用于隐藏模型身上的头发
/// 如果需要隐藏条件很特殊，需要在外部控制HideHair
/// </summary>
public class MRHideHair : MonoBehaviour {
	
	private bool _hideHair = false;
	private GameObject _hair = null;

	/// <summary>
	/// The hair child is looked up only once in Awake, so setting this before Awake has run, or on
	/// a model with no "Hair" child, dereferences a null _hair.
	/// </summary>
	public bool HideHair {
		get { return _hideHair; }
		set {
			_hideHair = value;
			_hair.SetActive (!_hideHair);
		}
	}

	private void Awake () {
		if (_hair == null) {
			_hair = MRHelper.FindInChildren(gameObject, "Hair", false);
		}
	}
}
