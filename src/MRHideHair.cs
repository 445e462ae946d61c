using UnityEngine;

/// <summary>
/// 用于隐藏模型身上的头发
/// 如果需要隐藏条件很特殊，需要在外部控制HideHair
/// </summary>
public class MRHideHair : MonoBehaviour {
	
	private bool _hideHair = false;
	private GameObject _hair = null;

	/// <summary>
	/// The hair child is looked up in Awake, or on the first set if Awake has not run yet; on
	/// a model with no "Hair" child, setting this only records the value.
	/// </summary>
	public bool HideHair {
		get { return _hideHair; }
		set {
			_hideHair = value;
			if (_hair == null) {
				_hair = MRHelper.FindInChildren(gameObject, "Hair", false);
			}
			if (_hair != null) {
				_hair.SetActive (!_hideHair);
			}
		}
	}

	private void Awake () {
		if (_hair == null) {
			_hair = MRHelper.FindInChildren(gameObject, "Hair", false);
		}
	}
}
