/*
 * Binds a polled Vector2 as an offset on a RectTransform's starting size: the bound value is added
 * to the size captured when the component first resolves its rect.
 */
#region

using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using DG.Tweening;

#endregion

[RequireComponent(typeof(RectTransform))]
public class UGUIRectSizeChangeBinding : PollingVector2Binding
{
    RectTransform _rect;
    Vector2 _defaultSizeDelta;

    public override void Awake()
    {
        base.Awake();
        Validate();
    }

    void Reset()
    {
        Validate();
    }

    void Validate()
    {
        if (_rect == null)
        {
            _rect = GetComponent<RectTransform>();
            // The default size is captured only once, when the RectTransform is first found.
            _defaultSizeDelta = GetValue();
        }
    }

    protected override Vector2 GetValue()
    {
        if (_rect.rect.size != Vector2.zero)
        {
            return _rect.rect.size;
        }

        return _rect.sizeDelta;
    }

    /// <summary>
    /// Adds the value to the captured size along current anchors. For example, a default of (100,
    /// 50) with a value of (20, 0) gives 120 × 50.
    /// </summary>
    protected override void ApplyNewPollingValue(Vector2 newValue)
    {
        _rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _defaultSizeDelta.x + newValue.x);
        _rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _defaultSizeDelta.y + newValue.y);
    }
}
