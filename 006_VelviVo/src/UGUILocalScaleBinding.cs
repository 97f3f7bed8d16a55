/*
 * Applies a bound scale. When a UGUIImageBinding is on the same object and changeScale is off, the
 * scale goes to that binding instead of the transform.
 */
using UnityEngine;

public class UGUILocalScaleBinding : UIBinding.Vector3Binding
{
    public bool changeScale = false;
    protected override void ApplyNewValue(Vector3 newValue)
    {
        UGUIImageBinding img = GetComponent<UGUIImageBinding>();
        if (img != null && !changeScale)
        {
            img.Scale = newValue;
            img.UpdateScale(newValue.x);
        }
        else
        {
            transform.localScale = newValue;
        }
    }
}
