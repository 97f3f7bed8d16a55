/*
 * Turns this object every frame to face the camera manager's current camera, and does nothing
 * while no camera is set.
 */
using UnityEngine;
using Dravinix;

public class LensFlareControl : MonoBehaviour
{

    private Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    void Update()
    {
        if (CameraManager.Inst.CurrentCamera != null)
        {
            myTransform.LookAt(CameraManager.Inst.CurrentCamera.transform);
        }
    }
}
