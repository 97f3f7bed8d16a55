/*
 * Writes a bound vector into this transform's local Euler angles and reports the current angles
 * back through GetValue.
 */
using UIBinding;
using UnityEngine;

public class UGUILocalEulerAnglesBinding : PollingVector3Binding
{

    protected override void ApplyNewPollingValue(Vector3 newValue)
    {
        transform.localEulerAngles = newValue;
    }

    protected override Vector3 GetValue()
    {
        return transform.localEulerAngles;
    }
}
