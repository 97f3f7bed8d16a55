/*
 * Sets this transform's local Euler angles to one of two stored values as the bound boolean
 * changes.
 */
using UIBinding;

public class UGUIActiveRotationBinding : BooleanBinding
{
    public UnityEngine.Vector3 ActiveAngles;
    public UnityEngine.Vector3 DeActiveAngles;

    protected override void ApplyNewValue(bool newValue)
    {
        transform.localEulerAngles = newValue ? ActiveAngles : DeActiveAngles;
    }
}
