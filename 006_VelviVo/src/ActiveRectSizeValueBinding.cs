/*
 * Sets this RectTransform's sizeDelta to ActiveSize or DeactiveSize as the bound boolean changes.
 * When the field is empty, OnValidate or Reset looks the RectTransform up on the same GameObject.
 */
using UIBinding;
using UnityEngine;

public class ActiveRectSizeValueBinding : BooleanBinding
{
    public Vector2 ActiveSize = new Vector2(100,100);
    public Vector2 DeactiveSize = new Vector2(100, 100);

    [InspectorReadOnly]
    public RectTransform RectTransform;

    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (RectTransform == null)
        {
            RectTransform = GetComponent<RectTransform>();
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        if(RectTransform != null)
        {
            RectTransform.sizeDelta = newValue ? ActiveSize : DeactiveSize;
        }
    }
}
