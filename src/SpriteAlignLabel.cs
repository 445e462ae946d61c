/*
 * Places a sprite horizontally beside a label's text, on the side chosen by _pivot. It copies the
 * label's pivot onto the sprite, then sets the sprite's local x from the label's printed width and
 * the sprite's own width. Update calls UpdatePos every frame, which needs Start to have cached the
 * sprite first.
 */
using UnityEngine;
public class SpriteAlignLabel : MonoBehaviour
{
    public UILabel _targetLabel;
    UIWidget.Pivot _targetPivot;
    UISprite _sprite;

    public IconPivot _pivot;

    Vector2 _printedSize;
    Vector2 _printedSizeOld;
    Vector2 _size;
    // Use this for initialization
    void Start()
    {
        _sprite = GetComponent<UISprite>();
    }
    void OnEnable()
    {

    }
    // Update is called once per frame
    void Update()
    {
        UpdatePos();
    }
    void UpdatePos()
    {

        _printedSize = _targetLabel.printedSize;
        // Only recomputes when the printed size changes, so a change to the sprite size or label
        // pivot alone won't move the sprite. Since _printedSizeOld starts at zero, an empty label
        // is not positioned on the first frame.
        if (_printedSizeOld == _printedSize)
        {

            return;
        }
        _printedSizeOld = _printedSize;

        _size = _sprite.localSize;
        _targetPivot = _targetLabel.pivot;

        // Giving the sprite the label's pivot lets each branch use the same anchor edge for both
        // widgets.
        _sprite.pivot = _targetPivot;
        // Any value other than LEFT puts the sprite on the right of the text.
        if (_pivot == IconPivot.LEFT)
        {
            if (_targetPivot == UIWidget.Pivot.Left || _targetPivot == UIWidget.Pivot.TopLeft || _targetPivot == UIWidget.Pivot.BottomLeft)
            {
                transform.localPosition = -1f * new Vector3(_size.x, 0);
            }
            else if (_targetPivot == UIWidget.Pivot.Center ||
                _targetPivot == UIWidget.Pivot.Top ||
                _targetPivot == UIWidget.Pivot.Bottom)
            {
                // Example: sprite 20 wide, text 100 wide gives x = -(20 + 100) * 0.5 = -60, so the
                // sprite spans -70 to -50, ending at the text's left edge, -100 / 2.
                transform.localPosition = -1f * new Vector3(_size.x + _printedSize.x, 0) * 0.5f;
            }
            else if (_targetPivot == UIWidget.Pivot.Right ||
                _targetPivot == UIWidget.Pivot.TopRight ||
                _targetPivot == UIWidget.Pivot.BottomRight)
            {
                transform.localPosition = -1f * new Vector3(_printedSize.x, 0);
            }
        }
        else
        {
            if (_targetPivot == UIWidget.Pivot.Left || _targetPivot == UIWidget.Pivot.TopLeft || _targetPivot == UIWidget.Pivot.BottomLeft)
            {
                transform.localPosition = new Vector3(_printedSize.x, 0);
            }
            else if (_targetPivot == UIWidget.Pivot.Center ||
                _targetPivot == UIWidget.Pivot.Top ||
                _targetPivot == UIWidget.Pivot.Bottom)
            {
                transform.localPosition = new Vector3(_size.x + _printedSize.x, 0) * 0.5f;
            }
            else if (_targetPivot == UIWidget.Pivot.Right ||
                _targetPivot == UIWidget.Pivot.TopRight ||
                _targetPivot == UIWidget.Pivot.BottomRight)
            {
                transform.localPosition = new Vector3(_size.x, 0);
            }
        }
    }
}
