/*
 * Keeps the smoke at Target's position each frame and leaves its rotation alone.
 */
using UnityEngine;

public class PlaneSmokeControl : MonoBehaviour
{
    public Transform Target;

    void Update()
    {
        if(Target != null)
        {
            transform.position = Target.position;
        }
    }
}
