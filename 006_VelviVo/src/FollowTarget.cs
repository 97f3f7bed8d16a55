/*
 * Smoothly moves this object toward a target in LateUpdate with the camera looking at it; the
 * camera is disabled while no target is set.
 */
using UnityEngine;
using Dravinix;

public class FollowTarget : MonoBehaviour
{
    public float SmoothTime = 0.5f;
    public Transform Target;
    public Camera Camera;

    [InspectorButton]
    public void FindTarget()
    {
        // Takes the first entry GetOtherUnits returns.
        Target = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetOtherUnits()[0].transform;
    }
    private Vector3 _velocity;
    private void LateUpdate()
    {
        if (Target == null)
        {
            Camera.enabled = false;
            return;
        }
        Camera.enabled = true;
        transform.position = Vector3.SmoothDamp(transform.position, Target.position, ref _velocity, SmoothTime);
        Camera.transform.LookAt(Target);
    }
}
