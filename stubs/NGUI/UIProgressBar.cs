// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar: a fill value kept within 0..1; nothing is drawn.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float fill;

	public float value { get { return fill; } set { fill = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}
