/*
 * Keeps a LayoutElement's minimum width and height in step with a bound two-component value, with
 * x as the width and y as the height. New values are written through ApplyNewPollingValue, and
 * GetValue reports the current ones back to the base class. GetValue assumes LayoutElement is set.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
[DisallowMultipleComponent]
public class UGUILayoutElementMinBinding : PollingVector2Binding
{
    [InspectorReadOnly]
    public LayoutElement LayoutElement;

    protected override void OnValidate()
    {
        base.OnValidate();

        if (LayoutElement == null)
        {
            LayoutElement = GetComponent<LayoutElement>();
        }
    }

    private void Reset()
    {
        OnValidate();
    }

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    protected override void ApplyNewPollingValue(Vector2 newValue)
    {
        if(LayoutElement != null)
        {
            LayoutElement.minWidth = newValue.x;
            LayoutElement.minHeight = newValue.y;
        }
    }

    protected override Vector2 GetValue()
    {
        return new Vector2(LayoutElement.minWidth, LayoutElement.minHeight);
    }
}
