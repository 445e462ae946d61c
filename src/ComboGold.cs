/*
 * Groups a combo-gold object with its two position tweens, number label and flag.
 */
using UnityEngine;

public class ComboGold
{
    public GameObject _comboGold;

    public TweenPosition _comboGoldTween;

    public TweenPosition _comboGoldTweenX;

    public UILabel _goldNum;

    public bool _iscalculateTweenPos;
}
