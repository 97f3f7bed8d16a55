/*
 * Applies a float binding as opacity to a CanvasGroup, a Graphic, or both, finding those
 * components on the same object when none are assigned.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
public class UGUISimpleAplhaBinding : SingleBinding
{
    private FloatProperty _property;
    
    [InspectorReadOnly]
    public CanvasGroup canvasGroup;
    [InspectorReadOnly]
    public Graphic graphic;
    
    private float GetValue()
    {
        // With no property bound, the value is fully opaque (1).
        if (_property == null) return 1;

        return _property.GetValue();
    }
    
    /// <summary>
    /// The forceChange argument is not used; every change that is not ignored is applied.
    /// </summary>
    public sealed override void OnChange(bool forceChange)
    {
        if (IgnoreChanges) return;

        ApplyNewValue(GetValue());
    }

    protected void ApplyNewValue(float newValue)
    {
        if (graphic != null)
        {
            // Color is a struct, so it is copied, edited and assigned back.
            var color = graphic.color;
            color.a = newValue;
            graphic.color = color;
        }

        if (canvasGroup != null)
        {
            canvasGroup.alpha = newValue;
        }
    }
    
    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }
    protected override void OnValidate()
    {
        base.OnValidate();
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        // A Graphic is looked up only when there is no CanvasGroup and none is assigned, so a
        // CanvasGroup takes precedence.
        if (canvasGroup == null && graphic == null)
        {
            graphic = GetComponent<Graphic>();
        }
    }
    private void Reset()
    {
        OnValidate();
    }
}
