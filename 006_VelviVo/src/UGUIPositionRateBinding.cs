/*
 * Places this object along its parent's width by a bound rate from 0 to 1, centred vertically.
 * OnValidate pins both anchors to the parent's top-left corner, so anchoredPosition is measured
 * from there. OnChange reads the rate and ApplyNewValue clamps it.
 */
using UIBinding;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[DisallowMultipleComponent]
public class UGUIPositionRateBinding : SingleBinding
{
    private Property _property;

    RectTransform rect;
    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
            rect.anchorMax = rect.anchorMin = new Vector2(0, 1);
        }
    }

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    public override void OnChange(bool forceChange)
    {
        if (IgnoreChanges) return;
        // Any number or numeric text gives the rate.
        float rate = (float)GetNumericValue(_property);
        ApplyNewValue(rate);
    }

    private void ApplyNewValue(float rate)
    {
        rate = Mathf.Clamp(rate, 0, 1);
        if (transform.parent != null && rect != null)
        {
            var trans = transform.parent.GetComponent<RectTransform>().rect;
            // For example, a parent of 200 by 50 and a rate of 0.25 give the position (50, -25). A
            // rate of 1.5 is clamped to 1, giving x = 200.
            float x = trans.width * rate;
            rect.anchoredPosition = new Vector2(x, -trans.height / 2);
        }
    }
}
