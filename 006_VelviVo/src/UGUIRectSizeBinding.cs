/*
 * Binds a RectTransform's size to a polled Vector2 value: it reports the current size and writes
 * incoming values to sizeDelta.
 */
#region

using UnityEngine;
using UIBinding;

#endregion

[RequireComponent(typeof(RectTransform))]
public class UGUIRectSizeBinding : PollingVector2Binding
{
    private RectTransform _rect;

    public override void Awake()
    {
        // Finds the RectTransform before base.Awake runs.
        Validate();
        base.Awake();
    }

    private void Reset()
    {
        Validate();
    }

    private void Validate()
    {
        if (_rect == null) _rect = GetComponent<RectTransform>();
    }

    protected override Vector2 GetValue()
    {
        // Prefers the computed rect size, and falls back to sizeDelta while the rect is still
        // zero.
        if (_rect.rect.size != Vector2.zero)
        {
            return _rect.rect.size;
        }

        return _rect.sizeDelta;
    }

    protected override void ApplyNewPollingValue(Vector2 newValue)
    {
        _rect.sizeDelta = newValue;
    }

}
