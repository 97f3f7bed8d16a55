/*
 * Passes each value given to ApplyNewCustomBoundsValue to the ProgressBar on the same GameObject.
 * OnValidate fills the field when it is empty, and RequireComponent makes sure the component is
 * there.
 */
using UGUIExtend;
using UIBinding;
using UnityEngine;

[RequireComponent(typeof(ProgressBar))]
[DisallowMultipleComponent]
public class UGUIProgressBarBinding : CustomBoundsNumericBinding
{
    [InspectorReadOnly]
    public ProgressBar ProgressBar;

    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (ProgressBar == null)
        {
            ProgressBar = GetComponent<ProgressBar>();
        }
    }

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    protected override void ApplyNewCustomBoundsValue(double val)
    {
        ProgressBar.Value = (float)val;
    }
}
