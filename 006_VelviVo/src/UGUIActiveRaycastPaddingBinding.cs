/*
 * Sets the Graphic's raycastPadding, which changes its clickable area, to active or inactive as
 * the bound boolean changes. The Graphic is taken from the same GameObject when the field is
 * empty.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

public class UGUIActiveRaycastPaddingBinding : BooleanBinding
{
    public Vector4 active;
    public Vector4 inactive;
    public Graphic graphic;

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (graphic == null)
        {
            graphic = GetComponent<Graphic>();
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        graphic.raycastPadding = newValue ? active : inactive;
    }
}
