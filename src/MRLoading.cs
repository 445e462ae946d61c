/*
 * Loads Global.loadName in the background and lets it activate either as soon as it is ready
 * before _showLabelTime, or after that time once the smoothed percent label reaches 99%.
 */
using UnityEngine;

public class MRLoading : MonoBehaviour {

    private AsyncOperation async;

	/// <summary>
	///  display Label after x second
	/// </summary>
	public float _showLabelTime;
	public GameObject _label;
	public UILabel _percentLabel;

    void Start()
    {
		_label.SetActive (false);
		_percentLabel.gameObject.SetActive(false);

        async = Application.LoadLevelAsync(Global.loadName);
        async.allowSceneActivation = false;
    }
	private float _percent;
    void Update()
    {
		if (Time.timeSinceLevelLoad >= _showLabelTime) {
			if(_label.activeSelf == false)
			{
				_label.SetActive(true);
				_percentLabel.gameObject.SetActive(true);
			}


			// While activation is held, Unity's progress stops at 0.9, so adding 0.1 lets the
			// eased value reach 1. Each frame moves 20% of the remaining way: starting at 0 toward
			// 1.0, it gives 0.2, then 0.36.
			_percent = Mathf.Lerp(_percent, async.progress + 0.1f, 0.2f);
			_percent = Mathf.Clamp(_percent, 0.0f, 1.0f);
			_percentLabel.text = Mathf.RoundToInt (_percent*100) + "%";
		}
		if (_percent >= 0.99f) {
			async.allowSceneActivation = true;
			GL.Clear(false, true, Color.black);
		}

		//until load level and showLabeltime
		if (Time.timeSinceLevelLoad < _showLabelTime && async.progress >= 0.9f) {
			async.allowSceneActivation = true;
			GL.Clear(false, true, Color.black);
		}
    }
}
