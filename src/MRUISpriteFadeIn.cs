/*
 * Adds a color tween to this object on demand and removes it on Reset, restoring the sprite and
 * label colors captured in Start.
 */
using UnityEngine;

public class MRUISpriteFadeIn : MonoBehaviour {
	
	
	
	public Color from = new Color(1,1,1,0);
    public Color to = new Color(1,1,1,1);
    public float duration = 1.0f;
    public UITweener.Style style = UITweener.Style.PingPong;
    public AnimationCurve animationcurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	
    public bool ignoreTimescale = true;
	
	private TweenColor tweenColor = null;
	private TweenColor saveTween = null;
	
	
	
	private Color oldcolor;
	private UISprite sprite;
	
	private UILabel label;
	private Color oldLabelColor;
	void Start () {
		sprite = gameObject.GetComponent<UISprite>();
		if(sprite!=null)
			oldcolor = sprite.color;
		
		label = gameObject.GetComponent<UILabel>();
		
		if(label!=null)
		oldLabelColor = label.color;

	}
	
	public void StartAnimation() {
		// Each call adds a TweenColor built from the public fields; with the default values, alpha
		// ping-pongs between 0 and 1 over one second.
		tweenColor = gameObject.AddComponent<TweenColor>();
		
		tweenColor.from = from;
		tweenColor.to = to;
		
		tweenColor.duration = duration;
		tweenColor.style = style;
		tweenColor.animationCurve = animationcurve;
		tweenColor.ignoreTimeScale = ignoreTimescale;
	}
	
 

	
	
	
	public void Reset() {
		// Does nothing before StartAnimation. Otherwise it restores the colors captured in Start,
		// then disables and destroys the tween so it stops changing them.
		if(tweenColor==null) return;
		if(sprite!=null)
			sprite.color = oldcolor;
		if(label!=null)
			label.color = this.oldLabelColor;
		
		tweenColor.enabled = false;
		
		
		Destroy(tweenColor);
	}
	
}
