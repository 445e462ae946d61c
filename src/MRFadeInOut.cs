using System.Collections;
using UnityEngine;

public delegate void FadeCallback();

/// <summary>
/// Full-screen fade overlay. _alphaFadeValue runs from 0 (clear) to 1 (covered) at fadeSpeed per
/// second of scaled time: FadeIn covers the screen and then calls onFadeIn, FadeOut clears it and
/// then calls onFadeOut; pause holds the fade where it is. Nothing is drawn here: the overlay
/// keeps the alpha for whoever reads it.
/// </summary>
public class MRFadeInOut : MonoBehaviour
{
    private static MRFadeInOut _instance;

    /// <summary>
    /// The last overlay that woke; the scene's one, or a new one when the scene has none.
    /// </summary>
    public static MRFadeInOut Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MRFadeInOut>();
                if (_instance == null)
                {
                    _instance = new GameObject("GO_FadeInOut").AddComponent<MRFadeInOut>();
                }
            }
            return _instance;
        }
    }

    public float fadeSpeed = 1f;
    public float _alphaFadeValue;
    public bool pause;
    public bool _useWhiteSprite;

    public FadeCallback onFadeIn;
    public FadeCallback onFadeOut;
    public event FadeCallback onSpecialFadeIn;
    public event FadeCallback onSpecialFadeOut;

    // 1 while covering, -1 while clearing, 0 when still.
    private int _direction;
    // Special-mode fades run without the onFadeIn/onFadeOut callbacks.
    private bool _notify;
    private bool _special;

    void Awake()
    {
        _instance = this;
    }

    public void FadeIn()
    {
        Fade(1, true);
    }

    public void FadeOut()
    {
        Fade(-1, true);
    }

    private void Fade(int direction, bool notify)
    {
        StopAllCoroutines();
        _direction = direction;
        _notify = notify;
    }

    void Update()
    {
        if (pause || _direction == 0)
            return;
        _alphaFadeValue = Mathf.Clamp01(_alphaFadeValue + _direction * fadeSpeed * Time.deltaTime);
        if (_alphaFadeValue > 0f && _alphaFadeValue < 1f)
            return;
        FadeCallback done = _direction > 0 ? onFadeIn : onFadeOut;
        if (_direction < 0 && UIManager.Instance != null)
            UIManager.Instance.UIEventListenerCheck = false;
        _direction = 0;
        if (_notify && done != null)
            done();
    }

    public void ShowLabel(bool show)
    {
    }

    /// <summary>
    /// Shows a system message over the screen; fadeAway lets it fade out by itself.
    /// </summary>
    public void FadeSystemTip(string tip, bool fadeAway)
    {
        Debug.Log("Tip: " + tip);
    }

    /// <summary>
    /// After delay, the overlay jumps to value, stays for hold seconds, then clears over time.
    /// </summary>
    public void Flash(float time, float value, float hold, float delay)
    {
        Fade(0, false);
        StartCoroutine(DoFlash(time, value, hold, delay));
    }

    private IEnumerator DoFlash(float time, float value, float hold, float delay)
    {
        yield return new WaitForSeconds(delay);
        _alphaFadeValue = value;
        yield return new WaitForSeconds(hold);
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            _alphaFadeValue = value * (1f - t / time);
            yield return null;
        }
        _alphaFadeValue = 0f;
    }

    /// <summary>
    /// Called each frame while the runner is past the special-mode fade distance: covers the
    /// screen and tells the scene once.
    /// </summary>
    public void SpecialFadeIn()
    {
        if (_special)
            return;
        _special = true;
        Fade(1, false);
        if (onSpecialFadeIn != null)
            onSpecialFadeIn();
    }

    public void SpecialFadeOut()
    {
        _special = false;
        Fade(-1, false);
        if (onSpecialFadeOut != null)
            onSpecialFadeOut();
    }
}
