/*
 * Animates a UISlider between two values over 0.1 seconds, with iTween calling hpBarChange for
 * each interpolated value.
 */
using UnityEngine;

public class MRUISliderEffect : MonoBehaviour {

	public UISlider _slider;

	public void changeHPEffect(float fromValue, float toValue)
	{
		iTween.ValueTo(this.gameObject, iTween.Hash("from", fromValue, "to", toValue , "time", .1f,
		                                            "onUpdate", "hpBarChange", "onCompleteTarget", this.gameObject));

	}
	
	public void hpBarChange(float value)
	{
		_slider.value = value;
	}
}
